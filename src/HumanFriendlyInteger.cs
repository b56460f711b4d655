/// <summary>
/// Writes numbers out in words for the screen reader, e.g. 1234 as "one thousand two hundred
/// thirty-four" or "eintausendzweihundertvierunddreißig".
/// </summary>
public static class HumanFriendlyInteger
{
	/// <summary>
	/// Words for 0 to 19, indexed by the number itself; from 20 up, numbers are built from sTens
	/// plus a final digit.
	/// </summary>
	static readonly string[] sOnes		= { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
		"eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
	static readonly string[] sTens		= { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };
	/// <summary>
	/// Suffix for each three-digit group, indexed by the group's position from the right; seven
	/// entries reach quintillions, which covers every ulong.
	/// </summary>
	static readonly string[] sScales	= { "", " thousand", " million", " billion", " trillion", " quadrillion", " quintillion" };

	static readonly string[] sEinser	= { "null", "eins", "zwei", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun", "zehn",
		"elf", "zwölf", "dreizehn", "vierzehn", "fünfzehn", "sechzehn", "siebzehn", "achtzehn", "neunzehn" };
	static readonly string[] sZehner	= { "", "", "zwanzig", "dreißig", "vierzig", "fünfzig", "sechzig", "siebzig", "achtzig", "neunzig" };
	// From a million up, one and many
	static readonly string[] sGrosseEins	= { "Million", "Milliarde", "Billion", "Billiarde", "Trillion" };
	/// <summary>
	/// Indexed from millions: 0 is Million(en), 1 Milliarde(n), up to 4 Trillion(en), which covers
	/// every ulong after the lowest six digits are removed.
	/// </summary>
	static readonly string[] sGrosseViele	= { "Millionen", "Milliarden", "Billionen", "Billiarden", "Trillionen" };

	public static string IntegerToWritten(ulong number)
	{
		if (number == 0)
			return sOnes[0];

		string result = "";
		// Each pass takes three digits and puts a nonzero group in front of the words so far. 1234
		// gives "two hundred thirty-four", then "one thousand two hundred thirty-four". A zero
		// group adds nothing, so 1000005 is "one million five".
		for (int scale = 0; number > 0; scale++, number /= 1000)
		{
			int group = (int)(number % 1000);
			if (group > 0)
				result = Below1000(group) + sScales[scale] + (result.Length > 0 ? " " + result : "");
		}
		return result;
	}

	public static string IntegerToWritten_German(ulong number)
	{
		if (number == 0)
			return sEinser[0];

		// Below a million it is one word
		string result = "";
		// Everything below a million is joined into one word: for 1234, thousands is 1 and units
		// is 234, giving "ein" + "tausend" + "zweihundertvierunddreißig".
		int thousands = (int)(number % 1000000 / 1000);
		int units = (int)(number % 1000);
		if (thousands > 0)
			result = Below1000_German(thousands, false) + "tausend";
		if (units > 0)
			result += Below1000_German(units, true);

		number /= 1000000;
		for (int scale = 0; number > 0; scale++, number /= 1000)
		{
			int group = (int)(number % 1000);
			if (group == 0)
				continue;

			// A group of exactly one is "eine Million"; any other group uses the plural with a
			// final "eins", so 101 gives "einhunderteins Millionen".
			string words = group == 1 ? "eine " + sGrosseEins[scale] : Below1000_German(group, true) + " " + sGrosseViele[scale];
			result = words + (result.Length > 0 ? " " + result : "");
		}
		return result;
	}

	static string Below1000(int number)
	{
		string result = "";
		// Takes 1 to 999: 105 gives "one hundred five" and 42 gives "forty-two".
		if (number >= 100)
			result = sOnes[number / 100] + " hundred";

		number %= 100;
		if (number == 0)
			return result;

		string rest = number < 20 ? sOnes[number] : sTens[number / 10] + (number % 10 > 0 ? "-" + sOnes[number % 10] : "");
		return result.Length > 0 ? result + " " + rest : rest;
	}

	// A final one is "eins" ("einhunderteins"), otherwise "ein" ("eintausend", "einundzwanzig")
	static string Below1000_German(int number, bool final)
	{
		// Units come before tens, joined by "und", so 34 is "vierunddreißig" and 21 is
		// "einundzwanzig"; 11 to 19 come straight from sEinser.
		string result = "";
		if (number >= 100)
			result = (number / 100 == 1 ? "ein" : sEinser[number / 100]) + "hundert";

		number %= 100;
		if (number == 1)
			return result + (final ? "eins" : "ein");
		if (number < 20)
			return number > 0 ? result + sEinser[number] : result;

		if (number % 10 > 0)
			result += (number % 10 == 1 ? "ein" : sEinser[number % 10]) + "und";
		return result + sZehner[number / 10];
	}
}
