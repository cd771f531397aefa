using java.util;
using lornevia.data.model;

namespace lornevia.application.imaging.utilities
{
    public partial class ImageAssociator
    {
        /// <summary>
        /// Brings the links in line with the model: associations whose input pin is not linked,
        /// or linked to another output image or with other paths, are (re)linked; input pins no
        /// longer in the model are unlinked.
        /// </summary>
        private void reconcile()
        {
            HashSet current = new HashSet();
            DataSet model = this.getModel();
            if (model != null && model.contains(ImageAssociator.Model.association))
            {
                Iterator it = ((SequenceAttribute)model.@get(ImageAssociator.Model.association)).iterator();
                while (it.hasNext())
                {
                    DataSet association = (DataSet)it.next();
                    string pinIn = association.getStringAt(ImageAssociator.Model.Association.pinIn, 0, " ");
                    string pinOut = association.getStringAt(ImageAssociator.Model.Association.pinOut, 0, " ");
                    string[] xpaths = association.contains(ImageAssociator.Model.Association.xpath)
                        ? (string[])association.@get(ImageAssociator.Model.Association.xpath).toArray() : new string[0];
                    current.add(pinIn);
                    if (!this.pinsIn.containsKey(pinIn) || !this.sameOutPort(pinIn, pinOut) || !this.sameXpaths(pinIn, xpaths))
                    {
                        this.connectAssociation(association);
                    }
                }
            }
            HashSet stale = new HashSet(this.pinsIn.keySet());
            stale.removeAll(current);
            Iterator pins = stale.iterator();
            while (pins.hasNext())
            {
                this.disconnectAssociation((string)pins.next());
            }
        }

        /// <summary>
        /// Writes a copy of the attribute into the output image, in the data set the path's last
        /// step is taken from (the image itself for a one-step path); nothing is written when
        /// that data set is not found exactly once.
        /// </summary>
        private void replaceData(DataNode imgOut, string xpath, DataAttribute da)
        {
            int last = xpath.LastIndexOf('/');
            string parentPath = last < 0 ? "" : xpath.Substring(0, last).TrimEnd('/');
            DataSet parent = imgOut;
            if (parentPath.Length > 0 && parentPath != ".")
            {
                DataEntity[] selection = imgOut.select(parentPath);
                if (selection == null || selection.Length != 1 || !(selection[0] is DataSet))
                {
                    logger.warning("The xpath [" + xpath + "] has no single place in the associated image, ignoring.");
                    return;
                }
                parent = (DataSet)selection[0];
            }
            parent.set((DataAttribute)da.copy());
        }
    }
}
