/*
 * Returns a fixed shop title string from a static method; the constructor does nothing.
 */
using System;


namespace Lantero.Common.DBAccess.Action
{
    public class PageTitle
    {
        public PageTitle()
        {
        }
        public static string Title()
        {
            return "示例商城";
        }
    }
}
