using System;
using System.Data.SqlClient;
using DaldaVex.Flow;
using DaldaVex.Search;
using Xunit;
using Status = DaldaVex.Flow.FlowData.enumFlowStatus;

namespace Tests.DaldaVex
{
    // Workflow and search on MariaDB through the SQL Server stand-in.
    public class FlowSearchTests : IDisposable
    {
        private readonly SqlConnection conn = new SqlConnection(Db.ConnectionString);
        /// <summary>
        /// A random id from 1000 to 999999 keeps each test's flow apart from the others in the
        /// shared database; a repeat is unlikely but not ruled out.
        /// </summary>
        private readonly int flowId = new Random().Next(1000, 1000000);
        /// <summary>
        /// A drawn flow as SaveData takes it: a Member list of nodes and a Map list of links. A Map
        /// entry such as 1|2|True|go carries the text that GetConfirmText returns ('go' from begin
        /// to middle).
        /// </summary>
        private const string Drawn = "Member=1|P|10|10|1,2|R|50|10|3|1/2,3|F|90|10|7;\r\nMap=1|2|True|go,2|3|True|done,2|1|False|back";

        public FlowSearchTests() { conn.Open(); }
        public void Dispose() { conn.Dispose(); }

        private int Exec(string sql, params object[] values) => (int)Db.Command(sql + "; select last_insert_id()", conn, values).ExecuteScalar();

        /// <summary>
        /// Saves Drawn and reads it back through MakeData. It then checks that a save with a
        /// non-numeric coordinate throws FormatException. A later save without node 3 must keep
        /// node 2's database id, update its role and drop node 3's row.
        /// </summary>
        [Fact]
        public void FlowIsSavedAndReadBack_RemovedNodesArePruned()
        {
            var flow = new FlowData();
            Assert.True(flow.SaveData(flowId, Drawn, conn));
            string made = flow.MakeData(flowId, conn);
            Assert.Contains("Object=1|R|clerk,2|R|manager;", made);
            Assert.Contains("DocType=1|pending,2|poll 1,3|audit 1,4|poll 2,5|audit 2,6|reference;", made);
            Assert.Contains("Member=1|P|10|10|1|0,2|R|50|10|3|1/2,3|F|90|10|7|0;", made); // no role field: role 0
            Assert.Contains("Map=1|2|True|go,2|3|True|done,2|1|False|back", made);
            // GetAbsNodeId turns the drawing's node number into the node's database id, which
            // wf_itemright keys on; the same id is compared after the second save.
            int node2 = flow.GetAbsNodeId(flowId, 2, conn);
            Assert.Equal(2, (int)Db.Scalar("select count(*) from wf_itemright where itemId=@p0", node2));

            Assert.Throws<FormatException>(() => flow.SaveData(flowId, "Member=1|P|10|10|1,2|R|x|20|3", conn)); // rolled back
            Assert.True(flow.SaveData(flowId, "Member=1|P|10|10|1,2|R|60|20|3|2;Map=1|2|True|go", conn, "second"));
            made = flow.MakeData(flowId, conn);
            Assert.Contains("Member=1|P|10|10|1|0,2|R|60|20|3|2;", made);
            Assert.EndsWith("Map=1|2|True|go", made);
            Assert.Equal(node2, flow.GetAbsNodeId(flowId, 2, conn)); // kept its id
            Assert.Equal(2, (int)Db.Scalar("select role from wf_itemright where itemId=@p0", node2));
            // Node 3 is absent from the second drawing, so its wf_flowitem row must be gone.
            Assert.Equal(0, (int)Db.Scalar("select count(*) from wf_flowitem where flowid=@p0 and nodeid=3", flowId));
        }

        /// <summary>
        /// Walks one document from the top node to the end node, with a stop and a resume in
        /// between, then deletes it in two stages.
        /// </summary>
        [Fact]
        public void DocumentRunsThroughTheFlow()
        {
            Assert.True(new FlowData().SaveData(flowId, Drawn, conn));
            // The flow is linear, so two GetNextNodeId calls from the top node reach the end node.
            int begin = FlowData.GetTopNodeId(flowId, conn), middle = FlowData.GetNextNodeId(begin, conn), end = FlowData.GetNextNodeId(middle, conn);
            int doc = Exec("insert into tab_advice(title, context, FlowId, AddFile) values(@p0, @p1, @p2, @p3)", "报告", "<p>正文</p>", flowId, "a.doc");

            string file;
            Assert.Equal(flowId, FlowData.GetFlowInfo(doc, out file, conn));
            Assert.Equal("a.doc", file);
            // A document that has not yet taken a step is in Wait.
            Assert.Equal(Status.enumWait, FlowData.GetFlowStatus(doc, conn));
            Assert.True(FlowData.StepOne(doc, "u1", conn));
            var state = new FlowState(doc, conn);
            Assert.Equal(Status.enumRun, state.FlowStatus);
            Assert.Equal(middle, state.CurProcNodeId);
            Assert.Equal(begin, state.PreProcNodeId);
            Assert.Equal(FlowCommonFunction.enumDocType.enumFirstAudit, state.DocType);
            Assert.Equal(flowId, state.FlowId);
            // The process row created by StepOne is expected to be the newest one, holding the
            // highest id.
            Assert.Equal(FlowData.GetMaxProcId(conn), state.ProcessId);
            Assert.Equal("报告", FlowData.GetFlowTitle(doc, conn));
            Assert.Equal("go", FlowData.GetConfirmText(begin, middle, conn));
            Assert.Equal((int)FlowCommonFunction.enumItemType.enumRole, FlowData.GetItemType(middle, conn));

            Assert.True(state.Stop());
            Assert.Equal(Status.enumStop, state.FlowStatus);
            // Resume succeeds but leaves the flow stopped while the process row's status is not 1;
            // after the update below, the flow runs again.
            Assert.True(state.Resume()); // from the current step
            Assert.Equal(Status.enumStop, state.FlowStatus);
            Exec("update wf_flowprocess set status=1 where id=@p0", state.ProcessId);
            Assert.True(state.Resume());
            Assert.Equal(Status.enumRun, state.FlowStatus);

            // The last step goes to the end node with a comment and a new file name.
            Assert.True(state.StepOne("u2", end, "同意", "b.doc"));
            Assert.Equal(Status.enumStop, state.FlowStatus); // an end node stops it
            Assert.Equal(end, state.CurProcNodeId);
            Assert.Equal(FlowCommonFunction.enumDocType.enumDocument, FlowData.GetCurDocType(doc, conn));

            // Delete without an argument only marks the flow deleted. Delete(true) removes the
            // row, so a second Delete(true) finds nothing and returns false.
            Assert.True(state.Delete());
            Assert.Equal(Status.enumDelete, state.FlowStatus);
            Assert.True(state.Delete(true));
            Assert.False(state.Delete(true));
            Assert.Equal(Status.enumWait, state.FlowStatus); // no row
            // With the flow row gone, the document can no longer take its first step.
            Assert.False(FlowData.StepOne(doc, "u1", conn));
        }

        /// <summary>
        /// Builds search rows of type 2 for a document and of type 3 for a book. The document's
        /// text loses its HTML tags and is joined by CRLF with the title and text of its
        /// attachments.
        /// </summary>
        [Fact]
        public void SearchTableTakesDocumentsAndBooks()
        {
            int doc = Exec("insert into tab_advice(title, context) values(@p0, @p1)", "通知", "<b>明天</b>开会");
            // An attachment is a tab_advice row whose guid holds the parent document's id.
            Exec("insert into tab_advice(guid, title, context) values(@p0, @p1, @p2)", doc, "附件", "议程");
            Assert.True(SearchData.SaveDocumentSearch(doc, conn));
            Assert.Equal("明天开会\r\n附件\r\n议程", (string)Db.Scalar("select context from wh_context where type=2 and recid=@p0", doc));
            // A document id that does not exist gives false.
            Assert.False(SearchData.SaveDocumentSearch(-1, conn));

            int book = Exec("insert into tab_book(title, foreword) values(@p0, @p1)", "文集", "序言");
            Exec("insert into tab_bookidx(bookid, advid, sortid) values(@p0, @p1, 1)", book, doc);
            Assert.True(SearchData.SaveBookSearch(book, conn, false));
            Assert.Equal("文集", (string)Db.Scalar("select title from wh_context where type=3 and recid=@p0", book));
            Exec("update tab_book set title=@p0 where id=@p1", "新文集", book);
            // With the last argument true, the existing book row is updated in place, so the count
            // stays at 1 and the new title shows.
            Assert.True(SearchData.SaveBookSearch(book, conn, true));
            Assert.Equal(1, (int)Db.Scalar("select count(*) from wh_context where type=3 and recid=@p0", book));
            Assert.Equal("新文集", (string)Db.Scalar("select title from wh_context where type=3 and recid=@p0", book));
            // The preview starts with the foreword, followed by each indexed document's title and
            // its text without tags.
            Assert.StartsWith("序言\r\n通知\r\n明天开会", (string)Db.Scalar("select preview from wh_context where type=3 and recid=@p0", book));
        }
    }
}
