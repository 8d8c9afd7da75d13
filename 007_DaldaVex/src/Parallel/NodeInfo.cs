/*
 * Keeps an ordered list of items, each with an id, a data string and a tag that defaults to empty,
 * stored in an ArrayList. Items are appended and read back by position. Removal is either by
 * position or of the first item whose id matches.
 */
using System;
using System.Collections;

namespace DaldaVex.Parallel
{
    public class NodeInfo
    {
        public class NodeItem
        {
            string strNodeId = "";
            string strData = "";
            string strTag = "";

            public NodeItem(string id, string data)
            {
                strNodeId = id;
                strData = data;
            }

            public NodeItem(string id, string data, string tag)
            {
                strNodeId = id;
                strData = data;
                strTag = tag;
            }

            public string NodeId
            {
                get { return strNodeId; }
                set { strNodeId = value; }
            }

            public string Data
            {
                get { return strData; }
                set { strData = value; }
            }

            public string Tag
            {
                get { return strTag; }
                set { strTag = value; }
            }
        }

        ArrayList list = new ArrayList();

        public NodeInfo()
        {
        }

        /// <summary>
        /// Returns the new item's index, which equals the count before the add. Ids are not checked
        /// for duplicates.
        /// </summary>
        public int Add(string strId, string strData)
        {
            NodeItem item = new NodeItem(strId, strData);
            return list.Add(item);
        }

        public int Add(string strId, string strData, string strTag)
        {
            NodeItem item = new NodeItem(strId, strData, strTag);
            return list.Add(item);
        }

        /// <summary>
        /// Indexes at or beyond Count are ignored. A negative index is passed on to
        /// ArrayList.RemoveAt, which throws ArgumentOutOfRangeException. Later items move down one
        /// place.
        /// </summary>
        public void RemoveAt(int nIndex)
        {
            if(nIndex < list.Count)
                list.RemoveAt(nIndex);
        }

        /// <summary>
        /// Only the first item with that id is removed, and nothing happens when none matches.
        /// </summary>
        public void Remove(string strNodeId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                NodeItem item = (NodeItem)list[i];
                if (item.NodeId.Equals(strNodeId))
                {
                    list.RemoveAt(i);
                    return;
                }
            }
        }

        public virtual void RemoveAll()
        {
            list.Clear();
        }

        public long Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// An index at or beyond Count yields null instead of throwing, while a negative index
        /// reaches the ArrayList, which throws.
        /// </summary>
        public NodeItem this[int nIndex]
        {
            get
            { 
                if(nIndex < list.Count)
                    return (NodeItem)list[nIndex];
                return null;
            }
        }

    }
}
