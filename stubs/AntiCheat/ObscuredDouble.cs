// Replacement for Anti-Cheat Toolkit's ObscuredDouble (CodeStage.AntiCheat.ObscuredTypes): a double whose bits are kept XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        private long cryptoKey;
        private long hiddenValue;

        private ObscuredDouble(double value)
        {
            cryptoKey = Random.Shared.NextInt64();
            hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ cryptoKey;
        }

        /// <summary>
        /// Decrypting does no fake-value comparison, so tampering is never reported here, unlike
        /// Anti-Cheat Toolkit, which checks a kept fake value and alerts its obscured cheating
        /// detector while that detector runs.
        /// </summary>
        private double Decrypt()
        {
            return BitConverter.Int64BitsToDouble(hiddenValue ^ cryptoKey);
        }

        public void RandomizeCryptoKey()
        {
            long bits = hiddenValue ^ cryptoKey;
            cryptoKey = Random.Shared.NextInt64();
            hiddenValue = bits ^ cryptoKey;
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.Decrypt();
        }

        public static ObscuredDouble operator ++(ObscuredDouble value)
        {
            return new ObscuredDouble(value.Decrypt() + 1);
        }

        public static ObscuredDouble operator --(ObscuredDouble value)
        {
            return new ObscuredDouble(value.Decrypt() - 1);
        }

        public static bool operator ==(ObscuredDouble a, ObscuredDouble b)
        {
            return a.Decrypt() == b.Decrypt();
        }

        public static bool operator !=(ObscuredDouble a, ObscuredDouble b)
        {
            return a.Decrypt() != b.Decrypt();
        }

        public bool Equals(ObscuredDouble other)
        {
            return Decrypt().Equals(other.Decrypt());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredDouble && Equals((ObscuredDouble)obj);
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
