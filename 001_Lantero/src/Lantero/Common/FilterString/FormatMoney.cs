/*
 * Formats a money string to two decimals for HTML display, optionally wrapping it in a colored
 * font tag and a strong tag set through the color and Strong properties. All work is done on the
 * text, not on a number, so nothing is rounded.
 */
using System;

namespace Lantero.Common.FilterString
{
    public class FormatMoney
    {
        private string _color;
        private bool _Strong;

        public FormatMoney()
        {
        }

        public string Format(string GetMoney)
        {
            GetMoney = GetMoney ?? "";
            int Index = GetMoney.IndexOf(".");

            if (Index < 0)
            {
                Index = 0;
            }

            int GetMoneyLength = GetMoney.Length;

            // A value with exactly four decimals is cut to two, "12.3456" becoming "12.34"; other
            // lengths pass on, so "12.345" is returned unchanged.
            if (GetMoneyLength - Index == 5 && Index > 0)
            {
                GetMoney = GetMoney.Substring(0, Index + 3);
            }

            // Blank or "0" input becomes "0.00"; otherwise, for example, "12" becomes "12.00" and
            // "12.5" becomes "12.50".
            if (GetMoney.Trim() != "" && GetMoney != null && GetMoney.Trim() != "0")
            {
                if (GetMoney.Substring(Index, GetMoney.Length - Index).Length != 3)
                {
                    if (Index < 1 && GetMoney != "")
                    {
                        GetMoney = GetMoney + ".00";
                    }
                    else
                    {
                        if (GetMoney == "")
                        {
                            GetMoney = "0.00";
                        }
                        else
                        {
                            if (GetMoney != "" && GetMoney.Substring(Index, GetMoney.Length - Index).Length == 2)
                            {
                                GetMoney = GetMoney + "0";
                            }
                        }
                    }
                }
            }
            else
            {
                GetMoney = "0.00";
            }

            // The font tag is applied first, so when both are set the strong tag is the outer one.
            if (_color != "" && _color != null)
            {
                GetMoney = "<font color='" + _color + "'>" + GetMoney + "</font>";
            }

            if (_Strong)
            {
                GetMoney = "<strong>" + GetMoney + "</strong>";
            }

            return GetMoney;
        }

        public string color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool Strong
        {
            get { return _Strong; }
            set { _Strong = value; }
        }
    }
}
