/*
 * Plain holder for a name, a file name and two timestamps; nothing validates them, so unset dates
 * stay DateTime.MinValue and unset strings stay null.
 */
using System;

namespace MvcUpdate.Models.Entities
{
    public class ServerItem
    {
        public string Name
        {
            get;
            set;
        }
        public DateTime CreateDate
        {
            get;
            set;
        }
        public DateTime UpdateTime
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
    }
}
