/*
 * Checks the number and algebra code against fixed expected values. It covers big integers and
 * fractions, and a power-sum table that EXKHexCal loads, extends and validates. It also covers
 * packet transfer between collections, expression parsing, lunar dates, symbolic factoring, and a
 * weighted result matrix. Table builds a table entry by entry from FractionCollection.Cal. ExkFile
 * turns such a table into a temporary XML file, so loading is tested through a real file on disk.
 * T builds the two-factor products that the symbolic tests add up.
 */
using System;
using System.IO;
using DaldaVex.Exk;
using DaldaVex.Express;
using DaldaVex.Maths;
using DaldaVex.Parallel;
using Xunit;

namespace Tests.DaldaVex
{
    public class NumbersTests
    {
        /// <summary>
        /// Builds the product a*b by starting from the first factor and multiplying in the second,
        /// so T("a","x") prints as a*x in the sums below.
        /// </summary>
        private static LongVarExp T(string a, string b)
        {
            var t = new LongVarExp(a);
            t.Mul(b);
            return t;
        }

        /// <summary>The power-sum table for rows 1..k, as the calculation server computes it (FractionCollection.Cal).</summary>
        private static FractionCollection Table(int k)
        {
            var table = new FractionCollection();
            // Rows 1..k take 1+2+…+k = k(k+1)/2 ids, so k=6 gives ids 0..20, the 21 entries the
            // load test counts.
            for (uint id = 0; id < k * (k + 1) / 2; id++)
                table.Add(id, new FractionHex(table.Cal(id), false));
            return table;
        }

        /// <summary>A table file in EXKHexCal's form: FractionCollection's Count and VParam, and an empty TParam.</summary>
        private static string ExkFile(FractionCollection table)
        {
            string file = Path.GetTempFileName();
            table.WriteXML(file);
            var doc = new System.Xml.XmlDocument();
            doc.Load(file);
            // The saved file is reopened as a DOM so an empty TParam element can be appended under
            // the root before it is saved over itself.
            doc.DocumentElement.AppendChild(doc.CreateElement("TParam"));
            doc.Save(file);
            return file;
        }

        [Fact]
        public void BigNumbersKeepExactValuesAndTheirText()
        {
            LongHex big = LongHex.Xn(2, 100);
            // 2^100 is written out in decimal by Export(false); the Export(true) text must parse
            // back to an equal value when the constructor is given true.
            Assert.Equal("1267650600228229401496703205376", big.Export(false));
            Assert.Equal(big, new LongHex(big.Export(true), true));
            // C(10,5) = 10!/(5!·5!) = 252, read through the explicit long conversion.
            Assert.Equal(252L, (long)LongHex.Cmn(10, 5));
            FractionHex third = (FractionHex)1 / (FractionHex)3;
            Assert.Equal("1/3", third.Export(false));
            // Fractions are held reduced: 1/3 exports as "1/3" and equals a value parsed from
            // "2/6".
            Assert.Equal(third, new FractionHex("2/6", false));
            // 1/3 + 1/6 = 2/6 + 1/6 = 3/6, which reduces to 1/2.
            Assert.Equal("1/2", (third + (FractionHex)1 / 6).SnapShot);
            // (0 − 1/3)^3 = −1/27, with the sign on the numerator.
            Assert.Equal("-1/27", FractionHex.Xn((FractionHex)0 - third, 3).ToString());
        }

        [Fact]
        public void PowerSumTableValidatesRealSumsAndSurvivesXml()
        {
            string file = ExkFile(Table(6));
            var exk = new EXKHexCal();
            int loaded = 0;
            // The callback is handed a running count; keeping only the last value gives the total
            // loaded, 21 for six rows.
            exk.Progress = n => loaded = n;
            exk.LoadFromFile(file);
            Assert.Equal(6u, exk.ExpValue);
            Assert.Equal(21, loaded);
            // Every loaded row checks out at n=12, and row 7, one past the table, fails.
            for (uint k = 1; k <= 6; k++)
                Assert.True(exk.Validate(k, 12));
            Assert.False(exk.Validate(7, 12));
            // With StepCount 2, a further StepThread grows the table from 6 to 8 rows, so rows 7
            // and 8 validate afterwards.
            exk.StepCount = 2;
            exk.StepThread(); // steps on from the loaded table
            for (uint k = 1; k <= 8; k++)
                Assert.True(exk.Validate(k, 12));

            var wrong = Table(3);
            // Adding 1 to id 4 spoils one entry of the three-row table (ids 0..5). Rows 1 and 2
            // still validate at n=5 but row 3 does not, which places id 4 in the third row.
            wrong[4].Data += 1;
            file = ExkFile(wrong);
            exk = new EXKHexCal();
            exk.LoadFromFile(file);
            Assert.True(exk.Validate(2, 5));
            Assert.False(exk.Validate(3, 5));

            // FractionCollection.LoadFromExkFile reads the spoiled file back with the same count
            // and the altered value as written.
            var back = new FractionCollection();
            back.LoadFromExkFile(file);
            Assert.Equal(wrong.Count, back.Count);
            Assert.Equal(wrong[4].Data, back[4].Data);
            // CheckLast holds on an untouched four-row table.
            Assert.True(Table(4).CheckLast());
            File.Delete(file);
        }

        [Fact]
        public void CollectionsLoadTablesAndPassThemAsPackets()
        {
            string file = Path.GetTempFileName();
            Table(4).WriteXML(file);
            var values = new ValueCollection();
            // ValueCollection reads the same XML as text values: four rows give 10 entries, and
            // entry 2 comes back as the string "1/6".
            values.LoadFromExkFile(file);
            Assert.Equal(10, values.Count);
            Assert.Equal("1/6", values[2].Data);

            var received = new FractionCollection();
            // UnPack returns how many entries the packet carried, 10 here. The receiver then
            // reports KCount 4, since 4·5/2 = 10.
            Assert.Equal(10, received.UnPack(values.Pack(0)));
            Assert.Equal(Table(4)[9].Data, received[9].Data);
            Assert.Equal(4, received.KCount);
            // Cal on the received four-row table gives id 10, the first id past it, the same value
            // a table built to five rows gives.
            Assert.Equal(Table(5).Cal(10), received.Cal(10));

            var withEmpty = new ValueCollection();
            // The keys are the running count, "0", "1" and "2", and the middle value is the empty
            // string.
            foreach (string data in new[] { "1", "", "3" }) withEmpty.Add(withEmpty.Count.ToString(), data);
            withEmpty.WriteXML(file);
            values.LoadFromExkFile(file);
            Assert.Equal(new[] { "1", "", "3" }, new[] { values[0].Data, values[1].Data, values[2].Data }); // an empty entry reads back
            File.Delete(file);
        }

        [Fact]
        public void StepThreadAddsRowsWithCallbacksAndSavesThem()
        {
            // From an empty table, eight steps with saving and reporting on must leave ExpValue 8.
            // The Step calls must sit between a thread-begin and a thread-end value, and the last
            // report must read "OK!".
            var exk = new EXKHexCal { StepCount = 8, NeedSaveXML = true, NeedReportResult = true };
            var steps = new System.Collections.Generic.List<EXKHexCal.EnumStep>();
            string last = null;
            exk.Step = (s, n) => steps.Add(s);
            exk.Report = (i, text) => last = text;
            exk.StepThread(); // from an empty table
            Assert.Equal(8u, exk.ExpValue);
            Assert.Equal(EXKHexCal.EnumStep.enumThreadBegin, steps[0]);
            Assert.Equal(EXKHexCal.EnumStep.enumThreadEnd, steps[steps.Count - 1]);
            Assert.Equal("OK!", last);
            string file = Path.GetTempFileName();
            // A new EXKHexCal loaded from the saved file must agree with the original for every
            // row 1..8 and every n from 1 to 20.
            exk.SaveXML(file);
            var again = new EXKHexCal();
            again.LoadFromFile(file);
            Assert.Equal(8u, again.ExpValue);
            for (uint k = 1; k <= 8; k++)
                for (int n = 1; n <= 20; n++)
                    Assert.True(exk.Validate(k, n) && again.Validate(k, n), $"k={k} n={n}");
            File.Delete(file);
        }

        [Fact]
        public void ExpressionsEvaluateAndPrintWithFewestBrackets()
        {
            // (1+2)^2*3 = 9·3 = 27, read both as int (valueI) and as long (value).
            var p = new PolandData("(1+2)^2*3");
            Assert.Equal(27, p.valueI);
            Assert.Equal(27L, p.value);
            // The printed form swaps the operands of * and of +, giving 3*(2+1)^2.
            Assert.Equal("3*(2+1)^2", p.express); // the ^ operand keeps its brackets
            // 5/(1+1) = 2.5 as a double; the doubled brackets around 5 do not change the value.
            Assert.Equal(2.5, new PolandData("((5))/(1+1)").valueD);
            // Two bracket groups side by side, with no operator between them, raise
            // SystemException when the value is read.
            Assert.Throws<SystemException>(() => new PolandData("(1+2)(3+4)").valueD); // not 0
            Assert.Equal("5/(1+1)", new PolandData("((5))/(1+1)").express);

            // The string converts implicitly to a MultiFork. It prints back unchanged, and Count
            // is 2, matching the two operands of the top-level +.
            MultiFork tree = "(2*3)^2+1";
            Assert.Equal("(2*3)^2+1", tree.express);
            Assert.Equal(2, tree.Count);
        }

        [Fact]
        public void LunarCalendarRoundTrips()
        {
            // The solar date given falls on the first day of the first lunar month, so Lunar
            // prints month and day as 1-1.
            var newYear = new global::DaldaVex.Lunar.DateTime(new DateTime(2024, 2, 10));
            Assert.Equal("2024-1-1", newYear.Lunar);
            Assert.Equal(4, newYear.Animal);
            Assert.Equal(40, newYear.DayCyclical);   // 甲辰

            // The fourth argument selects the leap month. Day 1 of the leap second month maps 30
            // days after day 1 of the ordinary second month.
            var leap = new global::DaldaVex.Lunar.DateTime(2023, 2, 1, true);   // 闰二月初一
            Assert.True(leap.LeapMonth);
            Assert.Equal(new DateTime(2023, 3, 22), leap.SolarDateTime);
            Assert.Equal(new DateTime(2023, 2, 20), new global::DaldaVex.Lunar.DateTime(2023, 2, 1).SolarDateTime);

            // Setting SolarDateTime moves the existing object to the new date, and DayOfWeek
            // follows it.
            newYear.SolarDateTime = new DateTime(2024, 3, 3);
            Assert.Equal(DayOfWeek.Sunday, newYear.DayOfWeek);
            // Every 17th day across forty years must convert to lunar and back to the same solar
            // date; the odd step lands on varied days of the month and week.
            for (var day = new DateTime(1990, 1, 1); day < new DateTime(2030, 1, 1); day = day.AddDays(17))
                Assert.Equal(day, new global::DaldaVex.Lunar.DateTime(day).SolarDateTime);
        }

        [Fact]
        public void SymbolicAlgebraTakesOutCommonFactors()
        {
            // For a*x + b*x, PopAllSameVar finds the factor x shared by every term and hands it
            // out.
            var sum = new LongVarExpCollection(T("a", "x"));
            sum.Add(T("b", "x"), false);
            LongVarExp common;
            Assert.True(sum.PopAllSameVar(out common));
            Assert.Equal("x", common.ToString());

            // Grouping a*x with b*x prints the shared factor x apart from the remaining sum a+b.
            var group = new LongVarMulGroup(new LongVarExpCollection(T("a", "x")));
            group.Add(T("b", "x"));
            Assert.Equal("(a+b)*(x)", group.ToString());
            var sum2 = new LongVarExpCollection(T("a", "x2"));
            sum2.Add(T("b", "x2"), false);
            // Dividing the grouped sum by y prints each side in square brackets.
            var fm = new FractionMulVarExp(sum2) / new FractionMulVarExp("y");
            Assert.Equal("[(a+b)*(x2)]/[(y)]", fm.ToString());
            // ToCombineString(2) puts the shared factor x2 in front of the bracketed rest.
            Assert.Equal("x2*(a+b)", sum2.ToCombineString(2));

            // A LongVarMulGroup made with no arguments and given one term prints that term in
            // brackets.
            var zero = new LongVarMulGroup();
            zero.Add(T("a", "b"));
            Assert.Equal("(a*b)", zero.ToString());
            var negative = -zero;
            Assert.False(new LongVarMulGroup(negative).Positive); // a copy keeps the sign
            // Multiplying by an empty LongVarMulGroup gives a Zero result.
            Assert.True((negative * new LongVarMulGroup()).Zero);
            var minusAX = -new LongVarExpCollection(T("a", "x"));
            Assert.True((zero * minusAX).Positive == false && minusAX.ToString() == "-a*x"); // the operand is left as it was
            // Unlike the empty LongVarMulGroup, which zeroes a product, a LongVarExpCollection
            // emptied of its only term lets Mul leave just the new factor.
            var one = new LongVarExpCollection(new LongVarExp("a"));
            one.RemoveAt(0);
            one.Mul(new LongVarExp("b"));
            Assert.Equal("b", one.ToString()); // 1*b

            var sum3 = new LongVarExpCollection(T("a", "x"));
            sum3.Add(T("a", "y"), false);
            sum3.Add(T("b", "x"), false);
            var divisor = new LongVarExpCollection(new LongVarExp("x"));
            divisor.Add(new LongVarExp("y"), false);
            LongVarExpCollection quotient;
            Assert.False(sum3.RemoveSameVar(divisor, out quotient)); // a*x+a*y+b*x is not a multiple of x+y

            // FractionVarExpEx brackets numerator and denominator. A product gets denominator 1,
            // and a sum of terms over the same denominator shows as one numerator over 1.
            var half = new FractionVarExpEx("a") / new FractionVarExpEx("b");
            Assert.Equal("(a)/(b)", half.ToString());
            Assert.Equal("(a*b)/1", (new FractionVarExpEx("a") * new FractionVarExpEx("b")).ToString());
            var sumOfTerms = new FractionVarExpEx(T("a", "x"));
            sumOfTerms.Add(new FractionVarExpEx(T("b", "x")));
            Assert.Equal("(a*x+b*x)/1", sumOfTerms.ToString());
        }

        [Fact]
        public void MatrixWeightsResultsAndExpandsBinomialRows()
        {
            // Three rows per column: column 5 gets values in rows 0 and 1, and column 6 gets none.
            var m = new Matrix1MResult(3);
            m.Set1MResult(0, 5, 2.0);  // stored squared: 4
            m.Set1MResult(1, 5, 1.0);
            Assert.Equal(4.0, m.Get1MResult(0, 5));
            // The value weighs each row's stored square: sqrt(4·1 + 1·0.25) = sqrt(4.25) ≈ 2.06,
            // with row 1 weighted 0.25. An empty column gives 0.
            Assert.Equal(Math.Sqrt(4.0 * 1 + 1.0 * 0.25), m.Get1MValue(0, 5), 10);
            Assert.Equal(0.0, m.Get1MValue(0, 6));

            var row = new global::DaldaVex.Test.ExpressionExpand(5);
            // AddCmn(4) fills the row with C(4,0)…C(4,4) = 1,4,6,4,1.
            row.AddCmn(4);
            Assert.Equal("1,4,6,4,1", string.Join(",", new[] { row[0], row[1], row[2], row[3], row[4] }));
        }
    }
}
