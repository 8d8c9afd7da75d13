/*
 * Groups a bool code, a list of Entities.TaskItem data, and an err_msg string.
 */
using System.Collections.Generic;
using System.Web;

namespace MvcUpdate.Models
{
    public class TaskItemResult
    {
        public bool code { get; set; }
        public List<Entities.TaskItem> data { get; set; }
        public string err_msg { get; set; }
    }
}
