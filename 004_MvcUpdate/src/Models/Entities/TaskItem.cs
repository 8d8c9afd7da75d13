/*
 * Holds one task record as a plain set of values: identifiers, names, dates, hour figures,
 * coordinates, quantities and flags. Each value sits in a private field behind a property that
 * reads or writes that field directly. No member computes, validates or links one value to
 * another, so totals, counts and paired names are only as correct as the code that sets them. A
 * new instance has null strings, zero numbers and DateTime.MinValue dates until callers fill them
 * in.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Web;

namespace MvcUpdate.Models.Entities
{
    /// <summary>
    /// The class has no constructor and no methods, and every property is a pass-through, so
    /// setting one property never changes another and the class enforces no range rule.
    /// </summary>
    public class TaskItem
    {
        /// <summary>
        /// One backing field follows for each property, named as the property with a leading
        /// underscore; because the properties add no logic, the field and the property always hold
        /// the same value.
        /// </summary>
        private int _ID;
        /// <summary>
        /// Links this task to another task's ID; the class neither looks the parent up nor compares
        /// it with ID, so any tree rules are kept outside it.
        /// </summary>
        private int _PID;
        /// <summary>
        /// The type ID and the type name below are stored independently: assigning TYPEID does not
        /// refresh TYPENAME, so a caller that changes one must also set the other to keep them in
        /// step.
        /// </summary>
        private int _TYPEID;
        private string _TYPENAME;
        /// <summary>
        /// STATUSID and STATUSNAME pair up the same way as type and are set separately, so they
        /// disagree if only one is updated.
        /// </summary>
        private int _STATUSID;
        private string _STATUSNAME;
        /// <summary>
        /// COMPANYID and COMPANYNAME, like the other ID and name pairs here, are not kept
        /// consistent by any code in this class.
        /// </summary>
        private int _COMPANYID;
        private string _COMPANYNAME;
        /// <summary>
        /// USERID is an integer key, while USERNAME, LINKPHONE and EMAIL are free strings; none of
        /// them is validated, so an empty or malformed phone number or email is stored exactly as
        /// given.
        /// </summary>
        private int _USERID;
        private string _USERNAME;
        private string _LINKPHONE;
        private string _EMAIL;
        /// <summary>
        /// APPLYUSER holds the applicant's user ID as an int, with the name kept in the next field,
        /// mirroring USERID and USERNAME.
        /// </summary>
        private int _APPLYUSER;
        private string _APPLYUSERNAME;
        private string _NAME;
        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null;
        /// code that needs "no date" must test for that value.
        /// </summary>
        private DateTime _CREATEDATE;
        private DateTime _PLANDATE;
        /// <summary>
        /// Hour figures such as PLANTIME use decimal, so values like 0.1 are held exactly and sums
        /// of hours gain no binary rounding error; an unset figure is 0.
        /// </summary>
        private decimal _PLANTIME;
        /// <summary>
        /// ISLOCK and ISAUTOSTOP are int flags, not bool, so any integer can be stored; the meaning
        /// of each value is left to the code that assigns it.
        /// </summary>
        private int _ISLOCK;
        private int _ISAUTOSTOP;
        /// <summary>
        /// OFFSET_DAY and OFFSET_PLAN are plain ints that may be zero or negative; no unit
        /// conversion or bounds check happens here.
        /// </summary>
        private int _OFFSET_DAY;
        private int _OFFSET_PLAN;
        /// <summary>
        /// The class does not order STARTDATE and STOPDATE, so a stop date earlier than the start
        /// date is accepted.
        /// </summary>
        private DateTime _STARTDATE;
        private DateTime _STOPDATE;
        private string _MEMO;
        /// <summary>
        /// TASKPATH, ICOPATH and RIGHTUSER are free strings with no parsing or format check here.
        /// </summary>
        private string _TASKPATH;
        private string _ICOPATH;
        private string _RIGHTUSER;
        /// <summary>
        /// ESTIME and the hour totals that follow are separate stored values; this class neither
        /// sums them from child tasks nor adjusts them by EST0COUNT.
        /// </summary>
        private decimal _ESTIME;
        private int _EST0COUNT;
        private decimal _KEEPTIME;
        private decimal _SPENDTIME;
        /// <summary>
        /// FINISHEDTIME, DELAYTIME, DIFFTIME and WORKRATE each keep whatever was set; for example,
        /// DIFFTIME is not recalculated when PLANTIME or SPENDTIME changes.
        /// </summary>
        private decimal _FINISHEDTIME;
        private decimal _DELAYTIME;
        private decimal _DIFFTIME;
        private decimal _WORKRATE;
        /// <summary>
        /// X1, Y1, X2 and Y2 are integer pairs for two corner points; nothing requires X2 to exceed
        /// X1 or Y2 to exceed Y1.
        /// </summary>
        private int _X1;
        private int _Y1;
        private int _X2;
        private int _Y2;
        /// <summary>
        /// The measured, GPS and adjustment coordinates use decimal rather than int, so fractional
        /// positions keep exactly the decimal digits assigned.
        /// </summary>
        private decimal _MEASURE_X1;
        private decimal _MEASURE_Y1;
        private decimal _MEASURE_X2;
        private decimal _MEASURE_Y2;
        private decimal _GPS_X1;
        private decimal _GPS_Y1;
        private decimal _GPS_X2;
        private decimal _GPS_Y2;
        private decimal _ADJUST_X;
        private decimal _ADJUST_Y;
        private decimal _ADJUST_Z;
        /// <summary>
        /// TOTAL is not derived from NUM and PRICE: with NUM 3 and PRICE 2.5, TOTAL keeps its
        /// previous value until a caller assigns 7.5.
        /// </summary>
        private decimal _NUM;
        private decimal _PRICE;
        private decimal _TOTAL;
        /// <summary>
        /// MINRATE and MAXRATE are not checked against each other, so a minimum above the maximum
        /// is stored without error.
        /// </summary>
        private decimal _MINRATE;
        private decimal _MAXRATE;
        /// <summary>
        /// WEIGHT, RESULT and VALUE are independent decimals, and none is computed from the others
        /// here.
        /// </summary>
        private decimal _WEIGHT;
        private decimal _RESULT;
        private decimal _VALUE;
        /// <summary>
        /// AREAID and AREANAME follow the same unsynchronised ID and name pattern as type and
        /// status.
        /// </summary>
        private int _AREAID;
        private string _AREANAME;
        /// <summary>
        /// ATTR_1 to ATTR_6 are six free-text slots with no fixed meaning in this class; an unset
        /// slot is null, not an empty string.
        /// </summary>
        private string _ATTR_1;
        private string _ATTR_2;
        private string _ATTR_3;
        private string _ATTR_4;
        private string _ATTR_5;
        private string _ATTR_6;
	    /// <summary>
	    /// IDCOUNT and DOCCOUNT are stored counts rather than counts of any collection, so they
	    /// change only when set.
	    /// </summary>
	    private int _IDCOUNT;
        private int _DOCCOUNT;
        /// <summary>
        /// HASCHILD, ISOWNER and ISOPEN are int flags like ISLOCK; HASCHILD is not worked out from
        /// PID links, so it must be maintained alongside them.
        /// </summary>
        private int _HASCHILD;
        private int _ISOWNER;
        private int _ISOPEN;

        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get => _ID; set => _ID = value; }

        /// <summary>
        /// 父编号
        /// </summary>
        public int PID { get => _PID; set => _PID = value; }

        /// <summary>
        /// 任务类型编号
        /// </summary>
        public int TYPEID { get => _TYPEID; set => _TYPEID = value; }

        /// <summary>
        /// 任务类型名
        /// </summary>
        public string TYPENAME { get => _TYPENAME; set => _TYPENAME = value; }

        /// <summary>
        /// 任务状态编号
        /// </summary>
        public int STATUSID { get => _STATUSID; set => _STATUSID = value; }

        /// <summary>
        /// 任务状态名称
        /// </summary>
        public string STATUSNAME { get => _STATUSNAME; set => _STATUSNAME = value; }

        /// <summary>
        /// 公司编号
        /// </summary>
        public int COMPANYID { get => _COMPANYID; set => _COMPANYID = value; }

        /// <summary>
        /// 公司名
        /// </summary>
        public string COMPANYNAME { get => _COMPANYNAME; set => _COMPANYNAME = value; }

        /// <summary>
        /// 执行人
        /// </summary>
        public int USERID { get => _USERID; set => _USERID = value; }

        /// <summary>
        /// 执行人姓名
        /// </summary>
        public string USERNAME { get => _USERNAME; set => _USERNAME = value; }

        /// <summary>
        /// 手机
        /// </summary>
        public string LINKPHONE { get => _LINKPHONE; set => _LINKPHONE = value; }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public string EMAIL { get => _EMAIL; set => _EMAIL = value; }

        /// <summary>
        /// 申请人
        /// </summary>
        public int APPLYUSER { get => _APPLYUSER; set => _APPLYUSER = value; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string APPLYUSERNAME { get => _APPLYUSERNAME; set => _APPLYUSERNAME = value; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string NAME { get => _NAME; set => _NAME = value; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CREATEDATE { get => _CREATEDATE; set => _CREATEDATE = value; }

        /// <summary>
        /// 计划日期
        /// </summary>
        public DateTime PLANDATE { get => _PLANDATE; set => _PLANDATE = value; }

        /// <summary>
        /// 计划工时
        /// </summary>
        public decimal PLANTIME { get => _PLANTIME; set => _PLANTIME = value; }

        /// <summary>
        /// 锁定工时
        /// </summary>
        public int ISLOCK { get => _ISLOCK; set => _ISLOCK = value; }

        /// <summary>
        /// 是否自动停止
        /// </summary>
        public int ISAUTOSTOP { get => _ISAUTOSTOP; set => _ISAUTOSTOP = value; }

        /// <summary>
        /// 任务分解自动偏移量
        /// </summary>
        public int OFFSET_DAY { get => _OFFSET_DAY; set => _OFFSET_DAY = value; }

        /// <summary>
        /// 子任务相对于父任务的偏移量
        /// </summary>
        public int OFFSET_PLAN { get => _OFFSET_PLAN; set => _OFFSET_PLAN = value; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime STARTDATE { get => _STARTDATE; set => _STARTDATE = value; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime STOPDATE { get => _STOPDATE; set => _STOPDATE = value; }

        /// <summary>
        /// 备注
        /// </summary>
        public string MEMO { get => _MEMO; set => _MEMO = value; }

        /// <summary>
        /// 任务路径
        /// </summary>
        public string TASKPATH { get => _TASKPATH; set => _TASKPATH = value; }

        /// <summary>
        /// 关联图标
        /// </summary>
        public string ICOPATH { get => _ICOPATH; set => _ICOPATH = value; }

        /// <summary>
        /// 记录任务拥有者
        /// </summary>
        public string RIGHTUSER { get => _RIGHTUSER; set => _RIGHTUSER = value; }

        /// <summary>
        /// 预估工时
        /// </summary>
        public decimal ESTIME { get => _ESTIME; set => _ESTIME = value; }

        /// <summary>
        /// 子任务未预估工时数量
        /// </summary>
        public int EST0COUNT { get => _EST0COUNT; set => _EST0COUNT = value; }

        /// <summary>
        /// 维持工时
        /// </summary>
        public decimal KEEPTIME { get => _KEEPTIME; set => _KEEPTIME = value; }

        /// <summary>
        /// 执行工时
        /// </summary>
        public decimal SPENDTIME { get => _SPENDTIME; set => _SPENDTIME = value; }

        /// <summary>
        /// 完成工时
        /// </summary>
        public decimal FINISHEDTIME { get => _FINISHEDTIME; set => _FINISHEDTIME = value; }

        /// <summary>
        /// 未完成延时
        /// </summary>
        public decimal DELAYTIME { get => _DELAYTIME; set => _DELAYTIME = value; }

        /// <summary>
        /// 工时偏差
        /// </summary>
        public decimal DIFFTIME { get => _DIFFTIME; set => _DIFFTIME = value; }

        /// <summary>
        /// 执行效率
        /// </summary>
        public decimal WORKRATE { get => _WORKRATE; set => _WORKRATE = value; }

        /// <summary>
        /// 截图坐标
        /// </summary>
        public int X1 { get => _X1; set => _X1 = value; }

        /// <summary>
        /// 截图坐标
        /// </summary>
        public int Y1 { get => _Y1; set => _Y1 = value; }

        /// <summary>
        /// 截图坐标
        /// </summary>
        public int X2 { get => _X2; set => _X2 = value; }

        /// <summary>
        /// 截图坐标
        /// </summary>
        public int Y2 { get => _Y2; set => _Y2 = value; }

        /// <summary>
        /// 施测坐标
        /// </summary>
        public decimal MEASURE_X1 { get => _MEASURE_X1; set => _MEASURE_X1 = value; }

        /// <summary>
        /// 施测坐标
        /// </summary>
        public decimal MEASURE_Y1 { get => _MEASURE_Y1; set => _MEASURE_Y1 = value; }

        /// <summary>
        /// 施测坐标
        /// </summary>
        public decimal MEASURE_X2 { get => _MEASURE_X2; set => _MEASURE_X2 = value; }

        /// <summary>
        /// 施测坐标
        /// </summary>
        public decimal MEASURE_Y2 { get => _MEASURE_Y2; set => _MEASURE_Y2 = value; }

        /// <summary>
        /// 现场GPS
        /// </summary>
        public decimal GPS_X1 { get => _GPS_X1; set => _GPS_X1 = value; }

        /// <summary>
        /// 现场GPS
        /// </summary>
        public decimal GPS_Y1 { get => _GPS_Y1; set => _GPS_Y1 = value; }

        /// <summary>
        /// 现场GPS
        /// </summary>
        public decimal GPS_X2 { get => _GPS_X2; set => _GPS_X2 = value; }

        /// <summary>
        /// 现场GPS
        /// </summary>
        public decimal GPS_Y2 { get => _GPS_Y2; set => _GPS_Y2 = value; }

        /// <summary>
        /// 调整量
        /// </summary>
        public decimal ADJUST_X { get => _ADJUST_X; set => _ADJUST_X = value; }

        /// <summary>
        /// 调整量
        /// </summary>
        public decimal ADJUST_Y { get => _ADJUST_Y; set => _ADJUST_Y = value; }

        /// <summary>
        /// 调整量
        /// </summary>
        public decimal ADJUST_Z { get => _ADJUST_Z; set => _ADJUST_Z = value; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal NUM { get => _NUM; set => _NUM = value; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal PRICE { get => _PRICE; set => _PRICE = value; }

        /// <summary>
        /// 总额
        /// </summary>
        public decimal TOTAL { get => _TOTAL; set => _TOTAL = value; }

        /// <summary>
        /// 任务计划最小可分解比率
        /// </summary>
        public decimal MINRATE { get => _MINRATE; set => _MINRATE = value; }

        /// <summary>
        /// 任务计划最大可分解比率
        /// </summary>
        public decimal MAXRATE { get => _MAXRATE; set => _MAXRATE = value; }

        /// <summary>
        /// 比重
        /// </summary>
        public decimal WEIGHT { get => _WEIGHT; set => _WEIGHT = value; }

        /// <summary>
        /// 执行结果
        /// </summary>
        public decimal RESULT { get => _RESULT; set => _RESULT = value; }

        /// <summary>
        /// 执行量
        /// </summary>
        public decimal VALUE { get => _VALUE; set => _VALUE = value; }

        /// <summary>
        /// 任务分区
        /// </summary>
        public int AREAID { get => _AREAID; set => _AREAID = value; }

        /// <summary>
        /// 任务分区名称
        /// </summary>
        public string AREANAME { get => _AREANAME; set => _AREANAME = value; }

        /// <summary>
        /// 属性项1
        /// </summary>
        public string ATTR_1 { get => _ATTR_1; set => _ATTR_1 = value; }

        /// <summary>
        /// 属性项2
        /// </summary>
        public string ATTR_2 { get => _ATTR_2; set => _ATTR_2 = value; }

        /// <summary>
        /// 属性项3
        /// </summary>
        public string ATTR_3 { get => _ATTR_3; set => _ATTR_3 = value; }

        /// <summary>
        /// 属性项4
        /// </summary>
        public string ATTR_4 { get => _ATTR_4; set => _ATTR_4 = value; }

        /// <summary>
        /// 属性项5
        /// </summary>
        public string ATTR_5 { get => _ATTR_5; set => _ATTR_5 = value; }

        /// <summary>
        /// 属性项6
        /// </summary>
        public string ATTR_6 { get => _ATTR_6; set => _ATTR_6 = value; }

        /// <summary>
        /// 外部编号个数
        /// </summary>
        public int IDCOUNT { get => _IDCOUNT; set => _IDCOUNT = value; }

        /// <summary>
        /// 附件个数
        /// </summary>
        public int DOCCOUNT { get => _DOCCOUNT; set => _DOCCOUNT = value; }

        /// <summary>
        /// 是否有子任务
        /// </summary>
        public int HASCHILD { get => _HASCHILD; set => _HASCHILD = value; }

        /// <summary>
        /// 是否拥有者
        /// </summary>
        public int ISOWNER { get => _ISOWNER; set => _ISOWNER = value; }

        /// <summary>
        /// 是否正在执行
        /// </summary>
        public int ISOPEN { get => _ISOPEN; set => _ISOPEN = value; }
    }
}
