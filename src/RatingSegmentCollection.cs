/*
 * Exposes the segments held in a rating control's XML document as a collection that can be read by
 * id or by position and extended with new segments. Every read and write goes through the rating's
 * shared XML data, and each accessor returns a fresh RatingSegment bound to the rating and an id
 * rather than a cached object. Both indexers throw when that XML document or its root element is
 * missing.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SyleTo.WebControls
{
    #region RatingSegmentCollection:
    public class RatingSegmentCollection : SyleToElementCollection
    {
        /// <summary>
        /// The owning rating, whose _XMLData backs every lookup and insert made through this
        /// collection.
        /// </summary>
        private SyleToRating _rating;
        internal RatingSegmentCollection(SyleToRating _rating):base(ref _rating._XMLData, _rating._COMPONENT_SHORT_NAME)
        {
         this._rating = _rating;
        }
        #endregion
        #region [] operators implement:
        //ID
        public virtual RatingSegment this[string id]
        {
            get
            {
                if (this._rating._XMLData == null)
                    throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
                if (this._rating._XMLData.DocumentElement == null)
                    throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));

                // Returns null rather than throwing when no node matches the id, so callers must
                // check the result.
                XmlNode node = Util.XmlGetNode(ref this._rating._XMLData, id);
                if (node == null)
                    return null;
                else
                {
                    return new RatingSegment(_rating, id);
                }
            }
        }
        public virtual RatingSegment this[int index]
        {
            get
            {
                if (this._rating._XMLData == null)
                    throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
                if (this._rating._XMLData.DocumentElement == null)
                    throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));

                RatingSegment segment = null;
                int i = 0;
                string id = "";
                XmlNodeReader reader = null;
                // A negative index returns null, and an index past the last segment also returns
                // null because the loop ends with no match.
                if (index < 0)
                    return null;
                try
                {
                    // The reader visits the root element first, so the root counts as a segment
                    // too if it carries an id.
                    reader = new XmlNodeReader(this._rating._XMLData.DocumentElement);
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name != "")
                        {
                            id = reader.GetAttribute("id");
                            // Only elements with a non-empty id are counted; for elements with ids
                            // a, none and b, index 1 yields b.
                            if (id != "" && id != null)
                            {
                                if (index == i)
                                {
                                    segment = new RatingSegment(this._rating, id);
                                    break;
                                }
                                i++;
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on break, on normal end and on exception, so the reader is always
                    // closed.
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                }
                return segment;
            }
        }
        #endregion
        #region Add methods:
        public RatingSegment Add(int Value)
        {
            return Add("", Value);
        }
        public RatingSegment Add(string NewID, int Value)
        {
            //NewID
            if (NewID == null)
                NewID = "";

            // A null or empty id is replaced by one generated from the XML data with the "sgm"
            // prefix.
            if (NewID == "")
                NewID = Util.GenerateNodeID(ref this._rating._XMLData, "sgm");
            
            SyleToElement element = new SyleToElement(ref this._rating._XMLData);
            // Writes an Item element into the shared XML; this method does not check whether the
            // id is already used.
            element.Add(NewID, "", SyleToElement.Types.Item, "");

            // The value is set only after the element exists, through the new wrapper.
            return new RatingSegment(this._rating, NewID) { value = Value };
        }
        #endregion
    }
}
