// Stand-in for the Windows Task Scheduler library (namespace TaskScheduler: ScheduledTasks, Task),
// written from its callers in this repository. A saved task is a "<name>.job" text file of
// Key=Value lines in the folder named by TASKSCHEDULER_DIR, else LocalApplicationData/Tasks.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TaskScheduler
{
    public class ScheduledTasks : IDisposable
    {
        /// <summary>
        /// This stub ignores machineName and always uses the local folder from Pasta, whereas the
        /// library's constructor targets the task scheduler of the named computer.
        /// </summary>
        public ScheduledTasks(string machineName)
        {
        }

        internal static string Pasta()
        {
            string pasta = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR");
            if (string.IsNullOrEmpty(pasta))
                pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tasks");
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        public string[] GetTaskNames()
        {
            return Directory.GetFiles(Pasta(), "*.job").Select(Path.GetFileName).ToArray();
        }

        public Task CreateTask(string name)
        {
            return new Task(name);
        }

        public void Dispose()
        {
        }
    }

    public class Task
    {
        readonly string name;

        internal Task(string name)
        {
            this.name = name;
        }

        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;
        public string ApplicationName { get; set; } = "";
        public string Parameters { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Creator { get; set; } = "";

        public void Save()
        {
            File.WriteAllLines(Path.Combine(ScheduledTasks.Pasta(), name + ".job"), new[]
            {
                "Priority=" + Priority,
                "ApplicationName=" + ApplicationName,
                "Parameters=" + Parameters,
                "WorkingDirectory=" + WorkingDirectory,
                "Comment=" + Comment,
                "Creator=" + Creator,
            });
        }
    }
}
