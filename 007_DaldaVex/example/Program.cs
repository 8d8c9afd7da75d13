/*
 * Reads the command-line arguments and runs one of three DaldaVex demonstrations: evaluating an
 * expression with PolandData, converting a date with DaldaVex.Lunar.DateTime, or building a
 * FractionCollection table for a power sum and checking it for a given n. Any other argument count
 * or command prints a usage line and returns 1, and a handled command returns 0. Parse errors in
 * the arguments are not caught.
 */
using System;
using DaldaVex.Express;
using DaldaVex.Maths;
using DaldaVex.Parallel;

// DaldaVex example:
//   Example expr "(1+2)^2*3"     evaluate an expression
//   Example lunar 2024-02-10     a date in the lunar calendar
//   Example powersum 3 10        the coefficients of sum j^3, and a check of it for j = 1..10
static class Program
{
	static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "expr")
		{
			PolandData p = new PolandData(args[1]);
			Console.WriteLine("{0} = {1}", p.express, p.valueD);
		}
		else if (args.Length == 2 && args[0] == "lunar")
		{
			DaldaVex.Lunar.DateTime d = new DaldaVex.Lunar.DateTime(DateTime.Parse(args[1]));
			Console.WriteLine("lunar {0}{1}, animal {2}, cyclical year/month/day {3}/{4}/{5}, solar term {6}",
				d.Lunar, d.LeapMonth ? " (leap month)" : "", d.Animal, d.YearCyclical, d.MonthCyclical, d.DayCyclical, d.SolarTerm);
		}
		else if (args.Length == 3 && args[0] == "powersum")
		{
			uint k = uint.Parse(args[1]);
			FractionCollection table = new FractionCollection();
			// The table gets k(k+1)/2 entries, e.g. 6 for k = 3, and the print loop reads only the
			// last k of them, indexes (k-1)k/2 + i, which are 3, 4 and 5 for k = 3, printed as the
			// factors of n^(k-1-i).
			for (uint id = 0; id < k * (k + 1) / 2; id++)
				table.Add(id, new FractionHex(table.Cal(id), false));
			Console.Write("sum j^{0} = n(n+1) * (", k);
			for (uint i = 0; i < k; i++)
				Console.Write("{0}{1}*n^{2}", i > 0 ? " + " : "", table[(int)((k - 1) * k / 2 + i)].Data.Export(false), k - 1 - i);
			Console.WriteLine(")");
			Console.WriteLine("check for n = {0}: {1}", args[2], table.CheckKNode(k, int.Parse(args[2])) ? "right" : "wrong");
		}
		else
		{
			Console.WriteLine("Example expr EXPRESSION | lunar YYYY-MM-DD | powersum K N");
			return 1;
		}
		return 0;
	}
}
