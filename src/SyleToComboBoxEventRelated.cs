/*
 * Carries the clicked item, its ID and the control's ID to OnItemClick handlers.
 */
using System;

namespace SyleTo.WebControls
{
	public class ComboBoxEventArgs : EventArgs
	{

        #region FIELDS

        public ComboBoxElement ComboBoxElement;

        public string ItemID = "";

        public string ComponentID = "";

        #endregion
        	
	}

}
