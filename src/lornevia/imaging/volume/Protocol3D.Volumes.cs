namespace lornevia.imaging.volume
{
	using lornevia.data.model;

	/// <summary>
	/// The model completion and the choice of the image volumes a protocol is applied to.
	/// </summary>
	public partial class ProtocolApplier
	{
	 private const int NAME_TAG = 1074221056;
	 private const int VALUE_TAG = 1074221060;

	 /// <summary>
	 /// Completes the model in place from the template and returns it.
	 /// </summary>
	 private DataSet complete(DataSet paramDataSet)
	{
		paramDataSet.complete(_template);
		return paramDataSet;
	}

	 /// <summary>
	 /// The names of the volumes to apply to, from the model's #volumes property; null (every
	 /// volume) when the model names none.
	 /// </summary>
	 private string[] volumesToApply()
	{
		if (model == null)
		{
			return null;
		}
		DataEntity[] properties = model.select(".//config:Property[config:name='#volumes'][1]");
		if (properties.Length == 0 || properties[0] == null || !((DataSet)properties[0]).contains(VALUE_TAG))
		{
			return null;
		}
		return (string[])((DataSet)properties[0]).get(VALUE_TAG).toArray();
	}

	 /// <summary>
	 /// The image's volumes whose name is one of the names; all of them for null names.
	 /// </summary>
	 private DataSet[] volumesToApply(DataSet paramDataSet, string[] paramArrayOfString)
	{
		DataEntity[] volumes = paramDataSet.select(".//volume:Volume");
		java.util.ArrayList list = new java.util.ArrayList();
		for (int i = 0; i < volumes.Length; i++)
		{
			string name = ((DataSet)volumes[i]).getStringAt(NAME_TAG, 0, null);
			if (paramArrayOfString == null || java.util.Arrays.asList(paramArrayOfString).contains(name))
			{
				list.add(volumes[i]);
			}
		}
		DataSet[] result = new DataSet[list.size()];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = (DataSet)list.get(i);
		}
		return result;
	}
	}
}
