using System;
using System.Collections;

namespace lornevia.application.ui.studylistbrowser
{
    /// <summary>
    /// Summary description for FilterToolbatButtonColl.
    /// </summary>
    public class FilterToolbarButtonColl : System.Object
    {
        //The private member is used to store the filter toolbar buttons.
        private System.Collections.ArrayList m_FilterToolbarButtons;
        
        /// <summary>
        /// The default constructor of FilterToolbatButtonColl.
        /// </summary>
        public FilterToolbarButtonColl()
        {
            m_FilterToolbarButtons = null;
            m_FilterToolbarButtons = new System.Collections.ArrayList();
        }

        /// <summary>
        /// The constructor of FilterToolbatButtonColl with specified initial 
        /// capacity.
        /// </summary>
        /// <param name="nButtons"> initial capacity of FilterToolbatButtonColl.</param>
        public FilterToolbarButtonColl(int nButtons)
        {
            m_FilterToolbarButtons=null;
            // A zero or negative count falls back to the default capacity, since ArrayList throws
            // on a negative capacity.
            if (nButtons <=0)
            {
                m_FilterToolbarButtons = new System.Collections.ArrayList();
            }
            else
            {
                m_FilterToolbarButtons = new System.Collections.ArrayList(nButtons);
            }
        }

        /// <summary>
        /// This method adds a filter toolbar button into the collection
        /// </summary>
        /// <param name="Btn">the filter toolbar button to be added.</param>
        public virtual void  Add(FilterToolbarButton Btn)
        {
            // Null buttons are ignored, so every stored item can be dereferenced by the lookups
            // below without a null check.
            if (Btn != null)
            {
                m_FilterToolbarButtons.Add(Btn);
            }
        }

        /// <summary>
        /// This method removes a filter toolbar button from this collection.
        /// </summary>
        /// <param name="Btn">the filter toolbar button to be removed. </param>
        public virtual void  Remove(FilterToolbarButton Btn)
        {
            if (Btn != null)
            {
                // Removes only the first match found by Equals; a button added twice stays once.
                m_FilterToolbarButtons.Remove(Btn);
            }
        }
        /// <summary>
        /// Matches by reference identity, not Equals, so a different filter object with the same
        /// content is not found.
        /// </summary>
        public virtual bool Contains(lornevia.application.ui.studylistbrowser.filters.Filter filter)
        {
            
            for (int i=0; i < m_FilterToolbarButtons.Count; i++)
            {
                FilterToolbarButton btn = (FilterToolbarButton)m_FilterToolbarButtons[i];
                if ((object)btn.getFilter() == (object)filter)
                {
                    return true;
                }

            }
            return false;
            
        }
        /// <summary>
        /// Get the FilterToolbarButtons array list.
        /// </summary>
        /// <returns></returns>
        public virtual ArrayList getItems()
        {
            // Returns the live list, not a copy, so callers that add or remove through it bypass
            // the null check in Add.
            return this.m_FilterToolbarButtons;
        }

        /// <summary>
        /// This method removes all of buttons in this collection.
        /// </summary>
        public virtual void  Clear()
        {
            m_FilterToolbarButtons.Clear();
        }
        
        /// <summary>
        /// Returns the first button whose filter's UI name equals the argument, or null when none
        /// does; the comparison is case sensitive.
        /// </summary>
        public virtual FilterToolbarButton GetButton(String strFilterUIName)
        {
            for (int i=0; i < m_FilterToolbarButtons.Count; i++)
            {
                FilterToolbarButton btn = (FilterToolbarButton)m_FilterToolbarButtons[i];
                if (btn.getFilter().getUIName().Equals(strFilterUIName))
                {
                    return btn;
                }

            }
            return null;
        }

        /// <summary>
        /// Every button is released first, so at most one is left pressed; passing null leaves all
        /// of them released.
        /// </summary>
        public virtual void Pushed(FilterToolbarButton PushedBtn)
        {

            for (int i=0; i < m_FilterToolbarButtons.Count; i++)
            
            {
                FilterToolbarButton btn = (FilterToolbarButton)m_FilterToolbarButtons[i];
                btn.Pushed = false;
            }
            
            if (PushedBtn != null)
            {
                // PushedBtn is set even if it is not in this collection, which can leave a button
                // outside the collection pressed.
                PushedBtn.Pushed = true;
            }
        }
        /// <summary>
        /// This method clones the collection object.
        /// </summary>
        /// <returns>The object cloned.</returns>
        public new virtual System.Object MemberwiseClone()
        {
            // The copy shares the same ArrayList, so changes through either object show in both.
            return base.MemberwiseClone();
            
        }
        
        /// <summary>
        /// This method coverts this object to string.
        /// </summary>
        /// <returns></returns>
        public override System.String ToString()
        {
            // The hash code is printed in lowercase hex, for example
            // "...FilterToolbarButtonColl@2b".
            return this.GetType().FullName + "@" + this.GetHashCode().ToString("x");
        }
    }
}
