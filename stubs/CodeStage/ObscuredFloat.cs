// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat (Anti-Cheat Toolkit): holds a plain float; no obscuring.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    [System.Serializable]
    public struct ObscuredFloat
    {
        float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        /// <summary>The toolkit re-encrypts the value with a new key; the value held stays the same.</summary>
        public void RandomizeCryptoKey() { }

        /// <summary>The toolkit applies the new key to the stored value; the value held stays the same.</summary>
        public void ApplyNewCryptoKey() { }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.value;

        public override string ToString() => value.ToString();
    }
}
