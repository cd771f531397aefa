using System;
using System.Drawing;
using System.Xml;
using lornevia.application.core.utilities;
using lornevia.util;

namespace lornevia.application.ui.splashscreen
{
    public partial class SplashScreenImpl
    {
        /// <summary>
        /// Shows an image file as the splash screen, sized to the image. A missing or unreadable
        /// file leaves the plain form.
        /// </summary>
        public virtual void setImage(string path)
        {
            this.image = path;
            if (path == null || !System.IO.File.Exists(path))
                return;
            try
            {
                Image picture = Image.FromFile(path);
                this.BackgroundImage = picture;
                this.ClientSize = picture.Size;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the splash screen up from an XML model file: its splashscreen:image names the
        /// picture (relative to the program) and its splashscreen:Text elements are shown as labels.
        /// </summary>
        public virtual void setupFromXml(string file)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(Locator.getAbsolutePath(file));
            XmlNode root = document.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name.Equals("splashscreen:image"))
                    this.setImage(Locator.getAbsolutePath(node.InnerText.Trim()));
                else if (node.Name.Equals("splashscreen:message"))
                    this.setMessage(node.InnerText);
            }
            Text[] texts = this.readTextSequence(root);
            for (int i = 0; i < texts.Length; i++)
                this.addText(texts[i]);
        }

        private int getInt(string property, int defValue)
        {
            string value = this.getString(property, null);
            int result;
            return value != null && int.TryParse(value.Trim(), out result) ? result : defValue;
        }

        private double getDouble(string property, double defValue)
        {
            string value = this.getString(property, null);
            double result;
            return value != null && double.TryParse(value.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : defValue;
        }

        /// <summary>A list of whole numbers separated by blanks or commas, e.g. "0 0 300 20".</summary>
        private int[] getIntArray(string property, int[] defValue)
        {
            string value = this.getString(property, null);
            if (value == null)
                return defValue;
            string[] parts = value.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], out result[i]))
                    return defValue;
            }
            return result;
        }
    }
}
