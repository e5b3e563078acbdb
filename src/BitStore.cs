/*
 * Packs boolean flags into a growable list of 32-bit ints and converts them to and from a
 * comma-separated string of those ints for saving. Bit n lives in element n / 32 at position n %
 * 32. Setting a bit grows the list as needed, while reading a bit beyond the list returns false.
 */
using System.Collections.Generic;

public class BitStore
{
    const int BitSize = 32;
    List<int> bits;

    public BitStore(int numberOfBits)
    {
        // Sized so that bit numberOfBits itself fits. For example, 32 gives index 1, plus one
        // makes two ints, covering bits 0 to 63.
        int index = GetIndex(numberOfBits);
        index++;
        bits = new List<int>(index);
        for (int i = 0; i < index; i++)
        {
            bits.Add(0);
        }
    }

    public BitStore()
    {
    }

    public void SetBit(int bit, bool value)
    {

        int index = GetIndex(bit);
        int offset = bit % BitSize;
        if (bits == null)
            bits = new List<int>();
        // Missing elements are filled with zeros up to the target element, so setting a high bit
        // never fails.
        while (bits.Count < index + 1)
        {
            bits.Add(0);
        }

        if (value)
        {
            // For example, bit 35 goes to element 1 with mask 1 << 3.
            bits[index] |= (1 << (offset & 0x1F));
        }
        else
        {
            bits[index] &= ~(1 << (offset & 0x1F));
        }
    }

    public bool GetBit(int bit)
    {
        int index = GetIndex(bit);
        int offset = bit % BitSize;
        if (bits == null || bits.Count < index + 1)
            return false;
        return ((bits[index] & ((int)(1 << offset))) != 0);
    }

    int GetIndex(int bit)
    {
        return (bit / BitSize);
    }

    public string GetSaveString()
    {
        string returnStr = string.Empty;
        if (bits != null && bits.Count > 0)
        {

            for (int i = 0; i < bits.Count; i++)
            {
                // Each int is followed by a comma, so bits 0 and 33 set give "1,2,", and a store
                // with no bits gives an empty string.
                returnStr += bits[i] + ",";
            }
        }

        return returnStr;
    }
    public void LoadSaveString(string saveline)
    {
        if (Norvitia.kTools.IsValidString(saveline, 2))
        {
            // Empty entries from the trailing comma are dropped. Loaded values overwrite existing
            // elements by position and append the rest, and elements past the loaded count stay as
            // they were.
            string[] splitLine = saveline.Split(new char[1] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            if (bits == null)
                bits = new List<int>();

            for (int i = 0; i < splitLine.Length; i++)
            {
                // An entry that does not parse becomes -1, which has all 32 bits of that element
                // set.
                int num = Norvitia.kTools.TryParseInt(splitLine[i], -1);
                if (bits.Count < i + 1)
                {
                    bits.Add(num);

                }
                else
                {
                    bits[i] = num;
                }
            }
        }

    }
}
