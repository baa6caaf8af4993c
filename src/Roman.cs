/*
 * Converts between integers and Roman numerals. To walks a table of values in descending order,
 * subtractive pairs such as 900 "CM" included, and takes the largest symbol each time, so 1994
 * becomes "MCMXCIV". From reads the string left to right, finds each letter's value through
 * RomanNumberDictionary and corrects subtractive pairs after the fact.
 */
using System.Collections.Generic;
using System.Text;

public static class Roman
{
	// Token: 0x0400CBB7 RID: 52151
	public static readonly List<KeyValuePair<char, int>> m_romanNumberDictionary = new List<KeyValuePair<char, int>>
	{
		new KeyValuePair<char, int>('I', 1),
		new KeyValuePair<char, int>('V', 5),
		new KeyValuePair<char, int>('X', 10),
		new KeyValuePair<char, int>('L', 50),
		new KeyValuePair<char, int>('C', 100),
		new KeyValuePair<char, int>('D', 500),
		new KeyValuePair<char, int>('M', 1000)
	};

	// Token: 0x0400CBB8 RID: 52152
	public static readonly List<KeyValuePair<int, string>> m_numberRomanDictionary = new List<KeyValuePair<int, string>>
	{
		new KeyValuePair<int, string>(1000, "M"),
		new KeyValuePair<int, string>(900, "CM"),
		new KeyValuePair<int, string>(500, "D"),
		new KeyValuePair<int, string>(400, "CD"),
		new KeyValuePair<int, string>(100, "C"),
		new KeyValuePair<int, string>(90, "XC"),
		new KeyValuePair<int, string>(50, "L"),
		new KeyValuePair<int, string>(40, "XL"),
		new KeyValuePair<int, string>(10, "X"),
		new KeyValuePair<int, string>(9, "IX"),
		new KeyValuePair<int, string>(5, "V"),
		new KeyValuePair<int, string>(4, "IV"),
		new KeyValuePair<int, string>(1, "I")
	};

	// Token: 0x06000D5F RID: 3423 RVA: 0x0005B864 File Offset: 0x00059C64
	public static string To(int number)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<int, string> entry in Roman.m_numberRomanDictionary)
		{
			// The table must stay in descending order, or large values would be built from smaller
			// symbols. Zero or negative input appends nothing, so the result is an empty string.
			while (number >= entry.Key)
			{
				stringBuilder.Append(entry.Value);
				number -= entry.Key;
			}
		}
		return stringBuilder.ToString();
	}

	// Token: 0x06000D60 RID: 3424 RVA: 0x0005B8E4 File Offset: 0x00059CE4
	public static int RomanNumberDictionary(char roman)
	{
		foreach (KeyValuePair<char, int> entry in Roman.m_romanNumberDictionary)
		{
			if (entry.Key == roman)
			{
				return entry.Value;
			}
		}
		// Any character missing from the table counts as 0, lower-case letters included.
		return 0;
	}

	// Token: 0x06000D61 RID: 3425 RVA: 0x0005B950 File Offset: 0x00059D50
	public static int From(string roman)
	{
		int total = 0;
		int previousValue = 0;
		int currentValue = 0;
		char previousChar = '\0';
		// An empty string returns 0.
		for (int i = 0; i < roman.Length; i++)
		{
			char currentChar = roman[i];
			if (previousChar != '\0')
			{
				// previousValue is the value of the previous character, or 0 for the first one.
				previousValue = Roman.RomanNumberDictionary(previousChar);
			}
			else
			{
				previousValue = 0;
			}
			currentValue = Roman.RomanNumberDictionary(currentChar);
			// When a smaller letter comes before a larger one, the smaller value was already added
			// once, so it is taken off twice. For "IX", 1 is added first, then 1 - 2*1 + 10 gives
			// 9.
			if (previousValue != 0 && currentValue > previousValue)
			{
				total = total - 2 * previousValue + currentValue;
			}
			else
			{
				total += currentValue;
			}
			previousChar = currentChar;
		}
		return total;
	}
}
