// Stand-in for SecureBlackbox (SBUtils, SBStrUtils, SBRandom, SBConstants, SBCrypto): licence, text and random helpers, written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Text;

namespace SBUtils
{
    public class TSBComponentBase : IDisposable
    {
        public virtual void Dispose() { }
    }

    public static class __Global
    {
        /// <summary>
        /// This stub rejects every key, valid or not, with an exception, unlike SecureBlackbox,
        /// which accepts a valid licence key.
        /// </summary>
        public static void SetLicenseKey(string key) =>
            throw new Exception("A chave de licença do SecureBlackbox é inválida.");

        public static string BinaryToString(byte[] buffer)
        {
            var sb = new StringBuilder();
            foreach (var b in buffer ?? new byte[0]) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}

namespace SBStrUtils
{
    public class TElStringList : List<string>
    {
        internal event Action Changed;
        int _updates;
        public void BeginUpdate() => _updates++;
        public void EndUpdate() { if (--_updates <= 0) { _updates = 0; Changed?.Invoke(); } }
    }

    public static class __Global
    {
        public static string IntToStr(long value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static string OIDToStr(byte[] oid)
        {
            if (oid == null || oid.Length == 0) return "";
            var parts = new List<string>();
            long v = 0;
            foreach (var b in oid)
            {
                v = (v << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0) continue;
                if (parts.Count == 0) { long first = Math.Min(v / 40, 2); parts.Add(first.ToString()); parts.Add((v - first * 40).ToString()); }
                else parts.Add(v.ToString());
                v = 0;
            }
            return string.Join(".", parts);
        }
    }
}

namespace SBRandom
{
    public static class __Global
    {
        static readonly Org.BouncyCastle.Security.SecureRandom _rnd = new Org.BouncyCastle.Security.SecureRandom();

        public static uint SBRndGenerate(uint max) => max == 0 ? 0 : (uint)((ulong)_rnd.NextLong() % max);
    }
}

namespace SBConstants
{
    public static class __Global
    {
        public const int SB_ALGORITHM_DGST_SHA1 = 0x7101;
        public const int SB_ALGORITHM_DGST_SHA256 = 0x7104;

        // The BouncyCastle digest name of a hash algorithm constant.
        internal static string NomeDigest(int algoritmo) =>
            algoritmo == SB_ALGORITHM_DGST_SHA1 ? "SHA-1" : algoritmo == SB_ALGORITHM_DGST_SHA256 ? "SHA-256"
            : throw new Exception("Algoritmo de hash não suportado: " + algoritmo);
    }
}

namespace SBCrypto
{
    public class TElKeyMaterial : SBUtils.TSBComponentBase
    {
        public string Passphrase { get; set; } = "";
        public virtual bool PublicKey => false;
        public virtual bool SecretKey => false;
    }
}
