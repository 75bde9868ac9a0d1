// Replacement for Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int cryptoKey;
        private int hiddenValue;

        private ObscuredInt(int value)
        {
            cryptoKey = Random.Shared.Next(int.MinValue, int.MaxValue);
            hiddenValue = value ^ cryptoKey;
        }

        /// <summary>
        /// No fake-value check is made on decrypting, so this stub never reports tampering, unlike
        /// Anti-Cheat Toolkit, which alerts its obscured cheating detector on a mismatch while that
        /// detector runs.
        /// </summary>
        private int Decrypt()
        {
            return hiddenValue ^ cryptoKey;
        }

        public void RandomizeCryptoKey()
        {
            int value = Decrypt();
            cryptoKey = Random.Shared.Next(int.MinValue, int.MaxValue);
            hiddenValue = value ^ cryptoKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Decrypt();
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Decrypt() + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.Decrypt() - 1);
        }

        public static bool operator ==(ObscuredInt a, ObscuredInt b)
        {
            return a.Decrypt() == b.Decrypt();
        }

        public static bool operator !=(ObscuredInt a, ObscuredInt b)
        {
            return a.Decrypt() != b.Decrypt();
        }

        public bool Equals(ObscuredInt other)
        {
            return Decrypt() == other.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return Decrypt().GetHashCode();
        }

        public override string ToString()
        {
            return Decrypt().ToString();
        }

        public string ToString(string format)
        {
            return Decrypt().ToString(format);
        }
    }
}
