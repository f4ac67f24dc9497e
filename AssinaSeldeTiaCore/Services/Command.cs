/*
 * Run calls Execute on a Command; because Execute is internal abstract, subclasses must live in
 * this assembly.
 */
namespace AssinaSeldeTiaCore.Services
{
    public abstract class Command
    {
        internal abstract void Execute();
    }

    public class CommandHandler
    {
        public void Run(Command command)
        {
            command.Execute();
        }
    }
}
