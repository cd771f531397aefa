namespace lornevia.imaging.volume {
using System;
using System.Windows.Forms;
using lornevia.data.dicom;
using lornevia.data.model;

/// <summary>
/// The browser's image lookup, classification paste and currency of image, volume and tissue.
/// </summary>
public abstract partial class BaseBrowser {

	/// <summary>
	/// The nearest image at or above the set in the tree; the set itself when it is an image
	/// outside the tree, null otherwise.
	/// </summary>
	public virtual DataSet getParentImage(DataSet set) {
		TreeNode item = (topNode == null || set == null) ? null : getTreeItem(topNode, set);
		for (; item != null; item = item.Parent) {
			DataEntity entity = (DataEntity) item.Tag;
			if (entity is DataSet && entity.name().Equals(Dicom.Image)) {
				return (DataSet) entity;
			}
		}
		return (set != null && set.name().Equals(Dicom.Image)) ? set : null;
	}

	/// <summary>
	/// Inserts the classification at the index of the first volume of the image.
	/// </summary>
	public virtual void addClassification(DataSet image, DataSet classification, int index) {
		if (image == null || classification == null) {
			return;
		}
		DataEntity[] volumes = image.select(".//volume:Volume[1]");
		if (volumes.Length > 0 && volumes[0] != null) {
			((DataSet) volumes[0]).insert(ATTRIB_ELEMENT, index, classification);
		}
	}

	/// <summary>
	/// Makes the image (with its first volume) and the tissue current, raising one event with
	/// the changes; as in setSelection the fields change after the event.
	/// </summary>
	public virtual void setCurrent(DataSet image, DataSet tissue) {
		DataSet volume = null;
		if (image != null) {
			DataEntity[] volumes = image.select(".//volume:Volume[1]");
			volume = volumes.Length > 0 ? (DataSet) volumes[0] : null;
		}
		java.util.ArrayList changes = new java.util.ArrayList();
		if (image != currentImage) {
			changes.add(new VolumeCurrencyChange(CurrencyChange.Image, image));
		}
		if (volume != currentVolume) {
			changes.add(new VolumeCurrencyChange(CurrencyChange.Volume, volume));
		}
		if (tissue != currentTissue) {
			changes.add(new VolumeCurrencyChange(CurrencyChange.Tissue, tissue));
		}
		if (changes.size() > 0) {
			VolumeCurrencyChange[] array = new VolumeCurrencyChange[changes.size()];
			for (int i = 0; i < array.Length; i++) {
				array[i] = (VolumeCurrencyChange) changes.get(i);
			}
			this.raise(new VolumeCurrencyChangeEvent(this, array));
		}
		currentImage = image;
		currentVolume = volume;
		currentTissue = tissue;
	}
}
}
