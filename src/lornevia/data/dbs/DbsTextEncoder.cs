/*
 * Encodes the patient name from bytes stored on a patient DataNode. The chained encoder handles
 * every other attribute, patient names without stored bytes, and all decoding. It starts as the
 * "DicomDefault" context's text encoder.
 */
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;

namespace lornevia.data.dbs{

/** 
 *  Supplies a stored encoded patient name, otherwise
 *  delegates to the chained encoder.
 */
public class DbsTextEncoder: DicomContext.DicomTextEncoder {
private DicomContext.DicomTextEncoder encoder;
private DataNode patient;
public DbsTextEncoder(DataNode patient) {
DicomContext context=DicomContext.getContext("DicomDefault");
encoder=context.getTextEncoder();
this.patient=patient;
}
public virtual void setChainedEncoder(DicomContext.DicomTextEncoder chained) {
encoder=chained;
}
public virtual DicomContext.DicomTextEncoder getChaninedEncoder() {
return encoder;
}
public virtual System.String decode(sbyte[] value,System.String defaultCharset) {
return encoder.decode(value, defaultCharset);
}
public virtual System.String decode(sbyte[] value,System.Int32 offset,System.Int32 len,System.String defaultCharset) {
return encoder.decode(value, offset, len, defaultCharset);
}
public virtual sbyte[] encode(StringAttribute value,java.util.ArrayList charsets,System.Object originator) {
DbsTextEncoder self=this;
sbyte[] result;
// Only the patient name tag is intercepted. An empty array counts as absent, so the chained
// encoder is used.
return ((value.tag() == 0X00100010)?((result=self.getEncodedPatientName()) != null && result.Length > 0)?result:self.encoder.encode(value,charsets,originator):self.encoder.encode(value,charsets,originator));
}
private sbyte[] getEncodedPatientName() {
// Copies the stored byte attribute element by element. It returns an empty array when the node
// lacks it.
if (patient.contains(0X65091703))
{
lornevia.data.model.ByteAttribute ba=(ByteAttribute)patient.get(0X65091703);
sbyte[] data=new sbyte[ba.size()];
for (int i=0; i < data.Length; i++)
data[i]=(sbyte)ba.get(i);
return data;
}
else
return new sbyte[0];

}
}}
