-- DaldaVex Flow and Search: documents, drawn workflows, their steps, and the search table.
CREATE TABLE hr_role (Id INT AUTO_INCREMENT PRIMARY KEY, Role VARCHAR(50));
INSERT INTO hr_role (Role) VALUES ('clerk'), ('manager');
CREATE TABLE tab_doctype (Id INT PRIMARY KEY, type VARCHAR(50));
INSERT INTO tab_doctype VALUES (0, 'attachment'), (1, 'pending'), (2, 'poll 1'), (3, 'audit 1'),
  (4, 'poll 2'), (5, 'audit 2'), (6, 'reference'), (7, 'document');
-- a document (advice): its flow, current step (procid), document type and status;
-- guid is the id of the document an attached one belongs to
CREATE TABLE tab_advice (
  id INT AUTO_INCREMENT PRIMARY KEY, guid INT NULL, title VARCHAR(200), context TEXT,
  FlowId INT NOT NULL DEFAULT 0, AddFile VARCHAR(200) DEFAULT '', procid INT NOT NULL DEFAULT 0,
  type INT NOT NULL DEFAULT 0, status INT NOT NULL DEFAULT 0
);
-- the nodes of a drawn flow
CREATE TABLE wf_flowitem (
  id INT AUTO_INCREMENT PRIMARY KEY, FlowId INT NOT NULL, NodeId INT NOT NULL, roleid VARCHAR(200),
  itemtype INT NOT NULL, x INT NOT NULL, y INT NOT NULL, doctype INT NOT NULL
);
CREATE TABLE wf_itemright (id INT AUTO_INCREMENT PRIMARY KEY, itemId INT NOT NULL, role INT NOT NULL);
-- routes between nodes; IsOK 1 is the approve path
CREATE TABLE wf_flowroute (
  id INT AUTO_INCREMENT PRIMARY KEY, itemId1 INT NOT NULL, itemId2 INT NOT NULL,
  IsOK INT NOT NULL DEFAULT 0, RetText VARCHAR(200)
);
-- the steps a document took
CREATE TABLE wf_flowprocess (
  id INT AUTO_INCREMENT PRIMARY KEY, itemId1 INT NOT NULL, itemId2 INT NOT NULL, DataId INT NOT NULL,
  UserId VARCHAR(50), ConfirmText VARCHAR(500), AddFile VARCHAR(200), status INT NOT NULL DEFAULT 0
);
CREATE VIEW view_flowroute AS
  SELECT r.id, r.itemId1, r.itemId2, r.IsOK, r.RetText, i1.FlowId, i1.NodeId AS NodeId1, i2.NodeId AS NodeId2
  FROM wf_flowroute r JOIN wf_flowitem i1 ON r.itemId1 = i1.id JOIN wf_flowitem i2 ON r.itemId2 = i2.id;
CREATE VIEW view_adviceitem AS
  SELECT a.id, p.id AS procid, p.itemId1, p.itemId2, p.status
  FROM tab_advice a JOIN wf_flowprocess p ON a.procid = p.id;
-- books made of documents, and the search table (type 2 document, 3 book; recid the row)
CREATE TABLE tab_book (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(200), foreword TEXT);
CREATE TABLE tab_bookidx (id INT AUTO_INCREMENT PRIMARY KEY, bookid INT NOT NULL, advid INT NOT NULL, sortid INT NOT NULL DEFAULT 0);
CREATE TABLE wh_context (
  id INT AUTO_INCREMENT PRIMARY KEY, type INT NOT NULL, title VARCHAR(200), URL VARCHAR(200),
  recid INT NOT NULL, context TEXT, preview VARCHAR(200)
);
