/*
 * Converts between Gregorian dates and Chinese lunar dates for lunar years 1900 to 2050, and
 * derives cyclical numbers, a zodiac index, solar terms and festival checks from them. lunarInfo
 * is indexed by year minus 1900 and read through bit masks: the low four bits give the leap month,
 * bits 0x8000 down to 0x10 flag 30-day months 1 to 12, and bit 0x10000 flags a 30-day leap month.
 * MakeLunarDate strips whole lunar years and months off a day count, and GetDays adds the same
 * years and months back, so each undoes the other. The constructors and the SolarDateTime setter
 * keep dtDate and the lunar fields in step.
 */
using System;
//农历

namespace DaldaVex.Lunar
{
	public class DateTime
	{
		/// <summary>
		/// A year outside 1900 to 2050 indexes past this array and throws.
		/// </summary>
		int[] lunarInfo = new int[]{ 0x4bd8, 0x4ae0, 0xa570, 0x54d5, 0xd260, 0xd950, 0x16554, 0x56a0, 0x9ad0, 0x55d2, //1900
			0x4ae0, 0xa5b6, 0xa4d0, 0xd250, 0x1d255, 0xb540, 0xd6a0, 0xada2, 0x95b0, 0x14977, //1910
			0x4970, 0xa4b0, 0xb4b5, 0x6a50, 0x6d40, 0x1ab54, 0x2b60, 0x9570, 0x52f2, 0x4970, //1920
			0x6566, 0xd4a0, 0xea50, 0x6e95, 0x5ad0, 0x2b60, 0x186e3, 0x92e0, 0x1c8d7, 0xc950, //1930
			
			0xd4a0, 0x1d8a6, 0xb550, 0x56a0, 0x1a5b4, 0x25d0, 0x92d0, 0xd2b2, 0xa950, 0xb557, //1940
			0x6ca0, 0xb550, 0x15355, 0x4da0, 0xa5d0, 0x14573, 0x52d0, 0xa9a8, 0xe950, 0x6aa0, //1950
			0xaea6, 0xab50, 0x4b60, 0xaae4, 0xa570, 0x5260, 0xf263, 0xd950, 0x5b57, 0x56a0, //1960
			0x96d0, 0x4dd5, 0x4ad0, 0xa4d0, 0xd4d4, 0xd250, 0xd558, 0xb540, 0xb5a0, 0x195a6, //1970
			
			0x95b0, 0x49b0, 0xa974, 0xa4b0, 0xb27a, 0x6a50, 0x6d40, 0xaf46, 0xab60, 0x9570, //1980
			0x4af5, 0x4970, 0x64b0, 0x74a3, 0xea50, 0x6b58, 0x55c0, 0xab60, 0x96d5, 0x92e0, //1990
			0xc960, 0xd954, 0xd4a0, 0xda50, 0x7552, 0x56a0, 0xabb7, 0x25d0, 0x92d0, 0xcab5, //2000
			0xa950, 0xb4a0, 0xbaa4, 0xad50, 0x55d9, 0x4ba0, 0xa5b0, 0x15176, 0x52b0, 0xa930, //2010
			
			0x7954, 0x6aa0, 0xad50, 0x5b52, 0x4b60, 0xa6e6, 0xa4e0, 0xd260, 0xea65, 0xd530, //2020
			0x5aa0, 0x76a3, 0x96d0, 0x4bd7, 0x4ad0, 0xa4d0, 0x1d0b6, 0xd250, 0xd520, 0xdd45, //2030
			0xb5a0, 0x56d0, 0x55b2, 0x49b0, 0xa577, 0xa4b0, 0xaa50, 0x1b255, 0x6d20, 0xada0, //2040
			0x14b63 }; //2050
		
		int[] solarMonth = new  int[]{31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};

		/// <summary>
		/// Ascending minute offsets of the 24 solar terms from each year's base moment; 600000000
		/// ticks is one minute.
		/// </summary>
		long[] sTermInfo= new long[]{0l,21208l,42467l ,63836l ,85337l ,107014l,
									 128867l,150921l,173149l,195551l,218072l,240693l,
									 263343l,285989l,308563l,331033l,353350l,375494l,
									 397447l,419210l,440795l,462224l,483532l,504758l};
		
		private System.DateTime dtDate;

		private int nLunarYear;
		private int nLunarMonth;
		private int nLunarDay;

		private bool bLeapMonth;

		public int Year
		{
			get{return nLunarYear;}
		}

		public int Month
		{
			get{return nLunarMonth;}
		}

		public int Day
		{
			get{return nLunarDay;}
		}

		public DayOfWeek DayOfWeek
		{
			get{return dtDate.DayOfWeek;}
		}

		public int WeekXCount
		{
			// Days 1-7 give 1, and day 15 gives 14/7+1 = 3.
			get{return ((dtDate.Day - 1) / 7 + 1);}
		}

		public int YearDays
		{
			get{return GetYearDays(nLunarYear);}
		}

		public bool LeapMonth
		{
			get{return bLeapMonth;}
		}

		public int MonthDays
		{
			get
			{
				if (bLeapMonth)
					return GetLeapDays(nLunarYear);
				else
					return GetMonthDays(nLunarYear, nLunarMonth);
			}
		}

		public long Days
		{
			get{return GetDays(bLeapMonth);}
		}

		public long Ticks
		{
			get{return GetTicks(bLeapMonth);}
		}

		public int SolarTerm
		{
			get{return GetSolarTermId();}
		}

		public int YearCyclical
		{
			get{return (nLunarYear - 1900 + 37) % 60;}
		}

		public int MonthCyclical
		{
			// Lunar 1900 month 1 gives 14; a leap month gets the same number as the month it
			// follows.
			get{return ((nLunarYear - 1900) * 12 + nLunarMonth + 13) % 60; }
		}

		public int DayCyclical
		{
			// GetDays is the day number from 0001-01-01; 1900-01-31 (甲辰) gives 40.
			get{return (int)((GetDays(bLeapMonth) + 15) % 60);}
		}

		public int Animal
		{
			get{return (nLunarYear + 8) % 12;}
		}

		public DateTime()
		{
			System.DateTime dt = System.DateTime.Now;
			dtDate = dt;
			MakeLunarDate(dtDate, out nLunarYear, out nLunarMonth, out nLunarDay, out bLeapMonth);
		}

		public DateTime(System.DateTime dt)
		{
			dtDate = dt;
			MakeLunarDate(dtDate, out nLunarYear, out nLunarMonth, out nLunarDay, out bLeapMonth);
		}

		public DateTime(int nYear, int nMonth, int nDay)
		{
			nLunarYear = nYear;
			nLunarMonth = nMonth;
			nLunarDay = nDay;
			dtDate = GetSolarDateTime(false);
		}

		public DateTime(int nYear, int nMonth, int nDay, bool bLeap)
		{
			nLunarYear = nYear;
			nLunarMonth = nMonth;
			nLunarDay = nDay;
			dtDate = GetSolarDateTime(bLeap);
			// The flag is kept only when nMonth really is that year's leap month, which matches
			// GetDays, since GetDays also ignores bLeap otherwise.
			if (bLeap && nLunarMonth == GetLeapMonth(nLunarYear))
				bLeapMonth = true;
			else
				bLeapMonth = false;
		}

		public System.DateTime SolarDateTime
		{
			get{return GetSolarDateTime(bLeapMonth);}
			set{dtDate = value; MakeLunarDate(value, out nLunarYear, out nLunarMonth, out nLunarDay, out bLeapMonth);}
		}

		public string Lunar
		{
			get{return string.Format("{0}-{1}-{2}", nLunarYear, nLunarMonth, nLunarDay);}
		}

		public static implicit operator DateTime(System.DateTime dt)
		{
			return new DateTime(dt);
		}

		public static explicit operator System.DateTime(DateTime dt)
		{
			// The whole-day arithmetic drops any time of day.
			return dt.GetSolarDateTime(dt.bLeapMonth);
		}

		public int GetYearDays(int nYear)
		{
			// Starts from twelve 29-day months and adds one day per set month bit; e.g. seven set
			// bits give 348 + 7 = 355, before leap days are added.
			int sum = 29*12;
			for(int i=0x8000; i>0x8; i>>=1)
				sum += ((lunarInfo[nYear - 1900] & i) == 0 ? 0 : 1);
			return (sum + GetLeapDays(nYear));
		}

		public int GetLeapDays(int nYear)
		{
			if (GetLeapMonth(nYear) != 0)
			{
				if ((lunarInfo[nYear - 1900] & 0x10000) == 0x10000)
					return 30;
				else
					return 29;
			}
			else
				return 0;
		}

		public int GetLeapMonth(int nYear)
		{
			return (int)(lunarInfo[nYear-1900] & 0xF);
		}

		public int GetMonthDays(int nYear, int nMonth)
		{
			if ((lunarInfo[nYear - 1900] & (0x10000 >> nMonth)) != 0)
				return 30;
			else
				return 29;
		}

		void MakeLunarDate(System.DateTime dt, out int nLYear, out int nLMonth, out int nLDay, out bool bLMonth)
		{
			bLMonth = false;

			int i,nLeapMonth;
			int nLunarDayCount = 0;
			int yearDayCount = 0;

			System.DateTime dtLast = new System.DateTime(1900, 1, 30);
			// 864000000000 ticks make a day, so 1900-01-31 gives 1, the first day of lunar 1900;
			// integer division drops the time of day.
			long lDays = (dt.Ticks - dtLast.Ticks) / (864000L * 1000000L);

			// A remainder equal to the year length is kept, so the count stays 1-based.
			for(i=1900; i<2050; i++)
			{
				yearDayCount = GetYearDays(i);
				if (lDays <= yearDayCount)
					break;
				else
					lDays -= yearDayCount;
			}
			nLYear = i;
			nLeapMonth = GetLeapMonth(i);

			for(i=1; i<13; i++)
			{
				nLunarDayCount = GetMonthDays(nLYear, i);
				if (lDays <= nLunarDayCount)
					break;
				else
					lDays -= nLunarDayCount;
				//day of leap month
				if (i == nLeapMonth && nLeapMonth > 0)
				{
					// The leap month comes right after ordinary month i; bLMonth is cleared again
					// if the leap month is passed too.
					nLunarDayCount = GetLeapDays(nLYear);
					bLMonth = true;
					if (lDays <= nLunarDayCount)
						break;
					else
						lDays -= nLunarDayCount;
					bLMonth = false;
				}
			}
			nLMonth = i;
			nLDay = (int)lDays;
		}

		long GetDays(bool bLeap)
		{
			// Lunar day 1 of 1900 is the day after 1900-01-30, the base MakeLunarDate counts from;
			// starting from that day number lets GetTicks yield ticks counted from 0001-01-01.
			long lDays = new System.DateTime(1900, 1, 30).Ticks / (864000L * 1000000L);

			// Example: lunar 1900/1/1 adds no years or months and only 1 day, landing on
			// 1900-01-31.
			for(int i=1900; i<nLunarYear; i++)
				lDays += GetYearDays(i);

			int lm = GetLeapMonth(nLunarYear);
			for(int i=1; i<nLunarMonth; i++)
			{
				lDays += GetMonthDays(nLunarYear, i);
				if (i == lm)
					lDays += GetLeapDays(nLunarYear);
			}
			if (bLeap && nLunarMonth == lm)
				lDays += GetMonthDays(nLunarYear, nLunarMonth);

			lDays += nLunarDay;

			return lDays;
		}

		long GetTicks(bool bLeap)
		{
			return (GetDays(bLeap) * 864000L * 1000000L);
		}

		System.DateTime GetSolarDateTime(bool bLeap)
		{
			return new System.DateTime(GetTicks(bLeap));
		}
		
		public System.DateTime GetSolarTerm(int nYear, int nTime)
		{
			// Base moment, plus a fixed tick step for each year after 1900, plus the term's
			// minutes; nTime must be 0 to 23.
			long l = ((long)600000000*(long)sTermInfo[nTime]) + 
				315569259747000L * (long)(nYear - 1900) +
				new System.DateTime(1900, 1, 6, 2, 5, 0).Ticks;

			return new System.DateTime(l);
		}

		int GetSolarTermId()
		{
			long l = dtDate.Ticks - (new System.DateTime(1900, 1, 6, 2, 5, 0)).Ticks;
			// Minutes since the base moment of dtDate's solar year, not the lunar year.
			l = (l - (long)(dtDate.Year - 1900) * 315569259747000L) / 600000000L;

			for(int i=0; i<sTermInfo.Length; i++)
			{
				// Terms already passed give a non-negative difference and are skipped; the next
				// term returns its index only when it is at most 1440 minutes, one day, ahead, and
				// otherwise the result is -1.
				if (l - (long)(sTermInfo[i]) < -1440)
					break;
				if ((l - (long)(sTermInfo[i])) < 0)
					return (i);
			}

			return (-1);
		}

		public bool LastSunday
		{
			get
			{
				if (dtDate.DayOfWeek == DayOfWeek.Sunday)
				{
					// It is the last Sunday of the month when the date a week later falls in
					// another month.
					if (dtDate.AddDays(7).Month == dtDate.Month)
						return false;
					else
						return true;//last sun day
				}
				else
					return false;
			}
		}

		public enum FeteClass{enumSolar, enumLunar, enumCustom};

		public bool GetFeteIndex(FeteClass cls, out int nMonth, out int nDay, out int nOrder)
		{
			nMonth = 0;
			nDay = 0;
			nOrder = 0;

			switch(cls)
			{
				case FeteClass.enumSolar:
					nMonth = dtDate.Month;
					nDay = dtDate.Day;
					nOrder = 0;
					break;
				case FeteClass.enumLunar:
					int y, m, d;
					bool bm;
					// True only when the next solar day is lunar 1/1, so this date ends the lunar
					// year; the out values stay this date's lunar month and day.
					MakeLunarDate(dtDate.AddDays(1), out y, out m, out d, out bm);
					nMonth = this.nLunarMonth;
					nDay = this.nLunarDay;
					nOrder = 0;
					return (m==1 && d==1);
				case FeteClass.enumCustom:
					nMonth = dtDate.Month;
					// nOrder is the weekday number with Sunday as 0; the solar and custom lookups
					// return false.
					nDay = (dtDate.Day - 1) / 7 + 1;
					nOrder = (int)dtDate.DayOfWeek;
					break;
			}
			return false;
		}
	}
}
