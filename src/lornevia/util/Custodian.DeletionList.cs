using System;
using java.io;

namespace lornevia.util
{
    public sealed partial class Custodian {
        /// <summary> Adds files to the deletion list kept in the log file.</summary>
        public void  scheduleFile(System.String[] files) {
            lock (this) {
                java.util.ArrayList list = readDeletionList();
                for (int i = 0; i < files.Length; i++) {
                    if (!list.contains(files[i])) {
                        list.add(files[i]);
                    }
                }
                writeDeletionList(list);
            }
        }

        /// <summary> Tries again to delete the files of the deletion list; those that still
        /// cannot be deleted stay on it, and the log file goes once the list is empty. While the
        /// service runs, the next pass is scheduled one interval later.
        /// </summary>
        private void  cleanup() {
            lock (this) {
                java.util.ArrayList list = readDeletionList();
                java.util.ArrayList left = new java.util.ArrayList();
                for (int i = 0; i < list.size(); i++) {
                    System.String filepath = (System.String) list.get(i);
                    File file = new File(filepath);
                    if (file.exists() && !deleteFileDirectory(file)) {
                        left.add(filepath);
                    }
                    else if (isDebug()) {
                        logger.debug("file " + filepath + " deleted");
                    }
                }
                writeDeletionList(left);
                if (running) {
                    timer.schedule(new CleanerTask(this), interval);
                }
            }
        }

        /// <summary> The deletion list of the log file, empty when there is none.</summary>
        private java.util.ArrayList readDeletionList() {
            java.util.ArrayList list = new java.util.ArrayList();
            if (System.IO.File.Exists(listPath)) {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                document.Load(listPath);
                foreach (System.Xml.XmlNode node in document.DocumentElement.ChildNodes) {
                    if (node is System.Xml.XmlElement) {
                        list.add(node.InnerText);
                    }
                }
            }
            return list;
        }

        /// <summary> Writes the deletion list to the log file, or removes the file when the list
        /// is empty.</summary>
        private void  writeDeletionList(java.util.ArrayList list) {
            if (list.size() == 0) {
                System.IO.File.Delete(listPath);
                return ;
            }
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = document.CreateElement(Model.Property.DELETION_LIST);
            document.AppendChild(root);
            for (int i = 0; i < list.size(); i++) {
                System.Xml.XmlElement file = document.CreateElement("file");
                file.InnerText = (System.String) list.get(i);
                root.AppendChild(file);
            }
            document.Save(listPath);
        }
    }
}
