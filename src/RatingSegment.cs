using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI.Design;

namespace SyleTo.WebControls
{
    /// <summary>Implements segment element. </summary>
    public class RatingSegment : SyleToElement
    {
        private SyleToRating _rating;

        /// <summary>
        /// A segment holds no data of its own. It reads and writes the control's shared XML by its
        /// id.
        /// </summary>
        internal RatingSegment(SyleToRating _rating, string id) : base(ref _rating._XMLData) 
        {
            this._rating = _rating; 
            _id = id; 
        }

        #region Public Properties
        
        /// <summary>
        /// Indicates whether another element exists after the current one.
        /// </summary>
        public bool HasNext
        {
            get
            {
                return base.HasSibling(true);
            }
        }
        /// <summary>
        /// Indicates whether another element exists before the current one.
        /// </summary>
        public bool HasPrevious
        {
            get
            {
                return base.HasSibling(false);
            }
        }
        /// <summary>
        /// Indicates the state of this segment.
        /// </summary>
        public bool selected
        {
            get
            {
                bool back = false;
                string _SELSEGMENT_ID = _rating.vs_SelSegmentId;
                // Exactly one segment can be selected, namely the one whose id matches the
                // control's stored id.
                if (_SELSEGMENT_ID != "" && _SELSEGMENT_ID == _id)
                {
                    back = true;
                }
                return back;
            }
            set
            {
                if (value)
                {
                    _rating.vs_SelSegmentId = _id;
                    // Selecting a segment replaces any value set through SetValue.
                    _rating._DefaultValue = double.MinValue;
                }
                else
                {
                    // Deselecting affects the control only when this segment is the selected one.
                    if (_rating.vs_SelSegmentId == _id) { _rating.vs_SelSegmentId = ""; } 
                }
            }
        }

        /// <summary>
        /// Gets or sets an image to viusalize the inactive segment.
        /// </summary>
        public string image
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _rating._XMLData, _id, "image");
            }
            set
            {
                // Escape symbols are removed before the path is stored in the XML.
                Util.XmlSetAttribute(ref _rating._XMLData, _id, "image", Util.RemoveEscapeSymbols(value));
            }
        }

        /// <summary>
        /// Gets or sets an image to viusalize the cursor-hovered segment.
        /// </summary>
        public string imageActive
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _rating._XMLData, _id, "imageActive");
            }
            set
            {
                Util.XmlSetAttribute(ref _rating._XMLData, _id, "imageActive", Util.RemoveEscapeSymbols(value));
            }
        }

        /// <summary>
        /// Gets or sets an image to viusalize the pressed segment.
        /// </summary>
        public string imageDisabled
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _rating._XMLData, _id, "imageDisabled");
            }
            set
            {
                Util.XmlSetAttribute(ref _rating._XMLData, _id, "imageDisabled", Util.RemoveEscapeSymbols(value));
            }
        }

        /// <summary>
        /// Gets or sets an image to viusalize the cursor-hovered pressed segment.
        /// </summary>
        public string imageDisabledActive
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _rating._XMLData, _id, "imageDisabledActive");
            }
            set
            {
                Util.XmlSetAttribute(ref _rating._XMLData, _id, "imageDisabledActive", Util.RemoveEscapeSymbols(value));
            }
        }

        /// <summary>
        /// Gets or sets the value assiciated with the segment.
        /// </summary>
        public int value
        {
            get
            {
                // int.Parse throws if the value attribute is missing or not an integer.
                return int.Parse(Util.XmlGetAttributeValue(ref _rating._XMLData, _id, "value"));
            }
            set
            {
                Util.XmlSetAttribute(ref _rating._XMLData, _id, "value", value.ToString());
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a new segment at the end of the collection.
        /// </summary>
        public RatingSegment Add(int Value)
        {
            return Add("", Value);
        }

        /// <summary>
        /// Adds a new segment with the given ID and value at the end of the collection.
        /// </summary>
        public RatingSegment Add(string NewID, int Value)
        {
            if (NewID == null) { NewID = ""; }
            // A null or empty id is replaced by a generated one with the "sgm" prefix.
            if (NewID == "") { NewID = Util.GenerateNodeID(ref _rating._XMLData, "sgm"); }

            AddSibling(NewID, "", Types.Item, false);

            RatingSegment newSegment = new RatingSegment(_rating, NewID);
            // The value is written after the node exists, because the setter looks the node up by
            // id.
            newSegment.value = Value;
            
            return (newSegment);
        }
        #endregion
    }
}
