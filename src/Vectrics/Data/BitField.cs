using System;
using System.Collections.Generic;

namespace Vectrics.Data
{
    /// <summary>
    /// Names for the bits of an int mask: the names of a flags enum, and further names that get the
    /// next free bit when first asked for.
    /// </summary>
    public class BitField
    {
        private readonly Dictionary<string, int> _bits = new Dictionary<string, int>();
        private readonly List<string> _order = new List<string>();
        private int _usedBits;

        public BitField(Type flagsEnum)
        {
            foreach (string name in Enum.GetNames(flagsEnum))
            {
                int bits = Convert.ToInt32(Enum.Parse(flagsEnum, name));
                Add(name, bits);
            }
        }

        private void Add(string name, int bits)
        {
            _bits[name] = bits;
            _order.Add(name);
            _usedBits |= bits;
        }

        /// <summary>
        /// The bits of the name; an unknown name is given the lowest free bit.
        /// </summary>
        public int GetBits(string name)
        {
            int bits;
            if (_bits.TryGetValue(name, out bits))
                return bits;
            for (int bit = 0; bit < 32; bit++)
            {
                int candidate = 1 << bit;
                if ((_usedBits & candidate) == 0)
                {
                    Add(name, candidate);
                    return candidate;
                }
            }
            throw new InvalidOperationException("No free bit left for the flag '" + name + "'.");
        }

        public int GetAllBits()
        {
            return _usedBits;
        }

        /// <summary>
        /// The names whose bits are all set in the flags.
        /// </summary>
        public IEnumerable<string> GetNames(int flags)
        {
            foreach (string name in _order)
            {
                int bits = _bits[name];
                if (bits != 0 && (flags & bits) == bits)
                    yield return name;
            }
        }
    }
}
