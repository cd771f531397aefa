using System;
namespace lornevia.data.model
{
    using lornevia.data.dicom;
    using lornevia.util;

    using java.util;

    /**
     * Encapsulates DICOM <b>attribute</b> metadata within an infoset definition.
     *
     * @see AttributeFamily
     */
    public sealed class AttributeDefinition : EntityDefinitionImpl
    {
        private const int TagImagePixelData = 0x7FE00010;
        private const int TagFramePixelData = 0x2001107D;
        private const int TagOverlayPlanePixelData = 0x60003000;
        private const int TagWaveformData = 0x54001010;
        private const int TagCurveData = 0x50003000;

        private int _tag;
        // DEVNOTE: do not confuse this type with VR
        private int _type; // if (VR != None) type == VR.typeCode()
        private String _family;
        private ValueRepresentation _vr;
        private int _minOccurs, _maxOccurs, _maxOccursFactor;
        private List _allowedValues;
        private PrivateGroupDefinition _privateGroup;

        private Map _affinity; /* base -> set of modalities */
        /* special flag values */
        /**
         * Flag value for transient attribute tags.
         *
         * @see #getTag()
         */
        //JCS.Public
        public const int TRANSIENT_TAG = unchecked((int)0x80010000);
        private static int _nextTransient = TRANSIENT_TAG;


        /**
         * <code>AttributeDefinition</code> constructor.
         */
        public AttributeDefinition(Infoset infoset)
             : this(infoset, "", 0, 0) { }

        /**
         * <code>AttributeDefinition</code> constructor.
         *
         * @param name a string that identifies the attribute
         * @param tag the tag of the attribute
         * @param type the type code for the attribute
         */
        public AttributeDefinition(Infoset infoset, String name, int tag, int type)
            : /*JCS.super*/ base(infoset, name != null ? name : "") {
            _tag = tag;
            _type = type;
            _vr = ValueRepresentation.None;
            // -1 is a sentinel meaning "not set". validate() replaces it with defaults only when
            // no VR is present.
            _minOccurs = _maxOccurs = -1; // by default, min/max are inferred for the VR
            _maxOccursFactor = 1;
            _allowedValues = Collections.EMPTY_LIST;
            _privateGroup = null;
        }

        // IEntityDefinition method
        /*JCS.Public*/
        public /*boolean*/ bool validate() {
            // A zero tag or an empty name always makes the definition invalid. A transient tag is
            // swapped for a fresh unique value before the other checks run.
            if (_tag == 0 || "".Equals(getName())) return false;
            else if (_tag == TRANSIENT_TAG) _tag = nextTransientTag();
            if (_vr != ValueRepresentation.None) {
                if (_maxOccurs < _minOccurs || _minOccurs < 0) return false;
                else if (_type == 0 /*TypeCode_None*/) _type = _vr.typeCode();
                // 268435456 is 0x10000000, the array flag bit (1 << 28). It is added when the VR
                // itself is not an array type but more than one occurrence is allowed.
                if ((_vr.typeCode() & 268435456 /*TypeCode_Array*/) == 0 && _maxOccurs > 1) _type |= 268435456 /*TypeCode_Array*/;
                // Checking against the VR happens after the array flag is set, because match()
                // treats array and non-array types differently for OW_OB and US_SS_OW.
                if (!match(_tag, _vr, _type))   return false;
                // 268435460 is 0x10000004, the array flag combined with type bit 4, used for
                // multi-valued US_SS.
                if (_vr == ValueRepresentation.US_SS && _maxOccurs > 1) _type = 268435460 /*TypeCode_USSSArray*/;
            } else {
                if (_type == 0 /*TypeCode_None*/) return false;
                if (isArray()) {
                    // An array with no explicit occurrences accepts any count from 0 to
                    // Integer.MAX_VALUE. A scalar accepts 0 or 1.
                    if (_minOccurs == -1) { _minOccurs = 0; _maxOccurs = java.lang.Integer.MAX_VALUE; }
                } else {
                    if (_minOccurs == -1) { _minOccurs = 0; _maxOccurs = 1; }
                }
                if (_maxOccurs < _minOccurs) return false;
            }
            if (_maxOccurs != java.lang.Integer.MAX_VALUE) _maxOccursFactor = 1;
            return true;
        }

        // IEntityDefinition method
        //JCS.Public
        public int Tag { //getTag()
            get { return _tag; }
        }
        /*JCS.Public*/
        public /*int*/ int getTag(){
            return Tag;
        }

        // IEntityDefinition method
        //JCS.Public
        /*JCS.Protected*/public void setTag(int value) {

            _tag = value;
        }

        //JCS.Public
        public String Family { //getFamily()
            get { return _family; }
        }
        /*JCS.Public*/
        public String getFamily(){
            return Family;
        }

        //JCS.Protected
        /*JCS.Protected*/ public void setFamily(String value)
        {
            _family = value;
        }

        // IEntityDefinition method

        //JCS.Public
        public int TypeCode {
            // The array flag is stripped, so a scalar and an array of the same element type report
            // the same TypeCode.
            get { return _type & ~268435456 /*TypeCode_Array*/; }
        }
        /*JCS.Public*/
        public /*int*/ int getTypeCode() {
            return this.TypeCode;
        }

        //JCS.Public
        public bool IsArray { //isArray()
            get { return (_type & 268435456 /*TypeCode_Array*/) != 0; }
        }

        /*JCS.Public*/
        public /*bool*/ bool isArray() {
            return IsArray;
        }

        // IEntityDefinition method

        //JCS.Protected
        /*JCS.Protected*/ public void setTypeCode(int  code) {

            _type = code;
        }

        //JCS.Public
    public int MinOccurs { //getMinOccurs()
        get { return _minOccurs; }
    }
        /*JCS.Public*/
    public /*int*/ int getMinOccurs(){
        return MinOccurs;
    }

    //JCS.Protected
        /*JCS.Protected*/ public void setMinOccurs(int  value) {

    	_minOccurs = value;
    }

    //JCS.Public
    public int MaxOccurs { //getMaxOccurs()
        get { return _maxOccurs; }
    }
        /*JCS.Public*/
    public /*int*/ int getMaxOccurs(){
        return MaxOccurs;
    }

    //JCS.Protected
        /*JCS.Protected*/ public void setMaxOccurs(int value) {

    	_maxOccurs = value;
    }

    //JCS.Public
    public int MaxOccursFactor { //getMaxOccursFactor()
        get { return _maxOccursFactor; }
    } 
        /*JCS.Public*/
    public /*int*/ int getMaxOccursFactor(){
        return MaxOccursFactor;
    }

    // IEntityDefinition method

    //JCS.Protected
        /*JCS.Protected*/ public void setMaxOccursFactor(int value) {

    	_maxOccursFactor = value;
    }

    //JCS.Public
    public ValueRepresentation ValueRepresentation { //getValueRepresentation()
        get { return _vr; }
    }
        /*JCS.Public*/
    public /*lornevia.data.dicom.ValueRepresentation*/ ValueRepresentation getValueRepresentation(){
        return ValueRepresentation;
    }
    

    // IEntityDefinition method

    //JCS.Protected
        /*JCS.Protected*/ public void setPrivateGroupDefinition(PrivateGroupDefinition  privateGroup) {

    	_privateGroup = privateGroup;
    }

    //JCS.Public
    public PrivateGroupDefinition PrivateGroupDefinition { //getPrivateGroupDefinition()
        get { return _privateGroup; }
    }
        /*JCS.Public*/
    public /*PrivateGroupDefinition*/ PrivateGroupDefinition getPrivateGroupDefinition(){
        return PrivateGroupDefinition;
    }

    //JCS.Protected
        /*JCS.Protected*/public void setValueRepresentation(ValueRepresentation  value) {

    	_vr = value;
    }
    

    /*JCS.Public*/ public bool isCompatibleWith(int type) {
    	if (_vr != ValueRepresentation.None)
    		return AttributeDefinition.match(_tag, _vr, type);
    	else if (_type != type) return false;
    	else return true;
    }

    //JCS.Public
    public DataSetDefinition[] NestedDataSetDefinitions //getNestedDataSetDefinitions()
    {
        get
        {
            // Only sequence definitions (type code 512) have nested data set definitions. Any
            // other type throws instead of returning an empty array.
            if (getTypeCode() != 512 /*TypeCode_Sequence*/)
                throw new java.lang.IllegalStateException(_vr.ToString() + " is not sequence");
            return (DataSetDefinition[])_allowedValues.toArray(new DataSetDefinition[_allowedValues.size()]);
        }
    }
    /*JCS.Public*/
    public /*lornevia.data.dicom.DataSetDefinition[]*/ DataSetDefinition[] getNestedDataSetDefinitions(){
        return NestedDataSetDefinitions;
    }

    /*JCS.Protected*/ /*JCS.Internal*/ public void setAllowedValues(List values) {
        // A null argument becomes the empty list. Otherwise the stored list is a read-only view,
        // so later changes the caller makes to its own list still show through.
        _allowedValues = values == null ? Collections.EMPTY_LIST : Collections.unmodifiableList(values);
    }
    /*JCS.Public*/ public List getAllowedValues() {
        return _allowedValues;
    }
    /*JCS.Public*/ public java.lang.Iterable allowedValues() {
        return new AllowedValuesIterable(this);
    }
    public class AllowedValuesIterable : EnumerableIterable {
        private AttributeDefinition owner;

        // Overridden methods:
        public override /*java.util.Iterator<T>*/ Iterator iterator() {
            return owner.getAllowedValues().iterator();
        }

        public AllowedValuesIterable(AttributeDefinition a) {
            owner = a;
        }
    }

    /*JCS.Public*/
    public System.Collections.IEnumerable AllowedValues { //allowedValues()
        get { return (System.Collections.IEnumerable)this.allowedValues(); }
    }

    // helper

    /*JCS.Internal*/ /*JCS.Static*/ public static bool match(int tag, ValueRepresentation vr, int type) {
    	// For the listed pixel, overlay, waveform and curve tags, only a plain bulk type (1024)
    	// matches. Other tags also accept an array whose type has any of the low three bits set.
    	if (vr == ValueRepresentation.OW_OB) { // C.5.1.2.2
    		if (tag == TagImagePixelData
    		    || tag == TagFramePixelData
    		    || tag == TagOverlayPlanePixelData
    		    || tag == TagWaveformData
    		    || tag == TagCurveData) return type == 1024 /*TypeCode_Bulk*/;
    		else if ((type & 268435456 /*TypeCode_Array*/) != 0) return (type & 7) != 0;
    		else return type == 1024 /*TypeCode_Bulk*/;
    	} else if (vr == ValueRepresentation.US_SS) { // C.5.1.2.5
    		// This accepts any type with bit 2 or bit 4 set, whether or not the array flag is
    		// present.
    		return (type & 6) != 0;
    	} else if (vr == ValueRepresentation.US_SS_OW) { // C.5.1.2.4
    		// Unlike US_SS, this also requires the array flag.
    		return (type & 268435456 /*TypeCode_Array*/) != 0 && (type & 6) != 0;
    	} else if (vr == ValueRepresentation.OF || vr == ValueRepresentation.Wildcard) { // - / C.5.1.1.1
    		return (type & 64 /*TypeCode_Bytes*/) != 0;
    	} else if (vr == ValueRepresentation.OW && tag == TagOverlayPlanePixelData) { // - / C.5.1.3
            return type == 1024 /*TypeCode_Bulk*/;
        } else return (type & ~268435456 /*TypeCode_Array*/) == (vr.typeCode() & ~268435456 /*TypeCode_Array*/);
    }

    // Affinity might be realized by an interface to a core object.
    /*JCS.Public*/
    public sealed class AffinityMapping {
        /*JCS.Public*/ public readonly DataSetDefinition baseDefinition /*DataSetDefinition base()*/;
        /*JCS.Public*/ public readonly java.util.Set modalitySet;

        /*JCS.Public*/ public AffinityMapping(DataSetDefinition @base) {
                baseDefinition = @base; modalitySet = new HashSet();
        }
        /*JCS.Public*/ public void map(ModalityDefinition modality) {
                modalitySet.add(modality);
        }
        /*JCS.Public*/ public bool contains(ModalityDefinition modality) {
                return modalitySet.contains(modality);
        }
        //JCS.Public
        public DataSetDefinition Base {
            get { return baseDefinition; }
        }
        /*JCS.Public*/
        public DataSetDefinition @base(){
            return Base;
        }
        /*JCS.Public*/ public java.util.Set modalities() {
                return Collections.unmodifiableSet(modalitySet);
        }
    }

    /*JCS.Public*/
    public bool hasAffinityMapping() {
        return _affinity != null;
    }

    /**
     * Documents constant values associated with affinity mapping states.
     *
     * @see DataSetDefinition
     */
    /*JCS.Public*/
    public sealed class Affinity
    {
        /*JCS.Public*/ public const int None = 0x0;
        /*JCS.Public*/ public const int Native = 0x1;
        /*JCS.Public*/ public const int Foreign = -0x1;
    }

        

    //JCS.Protected
        /*JCS.Protected*/ public void setAffinity(ModalityDefinition modality, DataSetDefinition @base) {
        // The map is created on first use, so a definition never given an affinity reports
        // hasAffinityMapping() as false.
        if (_affinity == null) _affinity = new HashMap();
        AffinityMapping mapping = (AffinityMapping)_affinity.get(@base);
        // There is one mapping per base definition, and repeated calls add modalities into the
        // same set. A duplicate modality has no effect because the set is a HashSet.
        if (mapping == null) _affinity.put(@base, mapping = new AffinityMapping(@base));
        mapping.map(modality);
    }

    /*JCS.Public*/
        /*JCS.Public*/ public int getAffinity(ModalityDefinition modality, DataSetDefinition  @base)
        {
            if (_affinity == null) return Affinity.None;
            AffinityMapping mapping = (AffinityMapping)this._affinity.get(@base);
            if (mapping == null) return Affinity.None;
            else if (mapping.contains(modality)) return Affinity.Native;
            // Foreign means the base has a mapping but this modality is not in it. None means the
            // base has no mapping at all.
            return Affinity.Foreign;
        }
    //JCS.Public
    public System.Collections.IEnumerable AffinityMappings
    { //affinityMappings()
        get { return (System.Collections.IEnumerable)this.affinityMappingsAsIterable(); }
    }
    /*JCS.Public*/ public java.util.Collection affinityMappings() {
        return _affinity == null
            ? Collections.EMPTY_SET
            : Collections.unmodifiableCollection(_affinity.values());
        }
    /*JCS.Public*/ public java.lang.Iterable affinityMappingsAsIterable() {
        return new AffinityMappingsIterable(this);
    }
    public class AffinityMappingsIterable : EnumerableIterable {
            private AttributeDefinition owner;

            // Overridden methods:
            public override Iterator iterator() {
                return owner.affinityMappings().iterator();
            }

            public AffinityMappingsIterable(AttributeDefinition a) {
            owner = a;
        }
    }

    /*JCS.Public*/
    public bool HasTransientTag
    { //hasTransientTag()
        // Both bits of TRANSIENT_TAG (0x80010000) must be set, namely bit 31 and bit 16.
        get { return (_tag & TRANSIENT_TAG) == TRANSIENT_TAG; }
    }
    /*JCS.Public*/
    public /*boolean*/ bool hasTransientTag()
    {
        return HasTransientTag;
    }

    // IEntityDefinition method

    //JCS.Public
    public bool IsEnum
    { //isEnum()
        get { return false; }
    }
    /*JCS.Public*/ public /*boolean*/ bool isEnum()
    {
        return IsEnum;
    }

    // IEntityDefinition method

    //JCS.Public
    public System.Collections.IEnumerable Values
    { //values()
        get { return new ValuesEnumerable(this); }
    }
        /*JCS.Public*/
    public java.util.Collection values() {
        return Collections.EMPTY_LIST;
    }
    public class ValuesEnumerable : System.Collections.IEnumerable
        {
            private AttributeDefinition owner;
            public virtual System.Collections.IEnumerator GetEnumerator()
            {
                return new Enumerator(owner.values());
            }
            public ValuesEnumerable(AttributeDefinition a)
            {
                owner = a;
            }
    }
        /**
         * Returns a new unique transient tag value.
         * This method should not be used unless you are trying to create an
         * attribute definition independent of any data set or dictionary.
         *
         * @return {@value AttributeDefinition#TRANSIENT_TAG} +
         *         {@link AttributeDefinition#getTag() tag}
         */
        /* synchronized */
        private static /*int*/  int nextTransientTag() {
            lock (typeof(AttributeDefinition))
            {
                // The low 16 bits count up to 0xffff. Then they reset to zero and the upper half
                // advances by 0x0002, which keeps the group odd. For example, 0x0000FFFF becomes
                // 0x00020000.
                if ((_nextTransient & 0xffff) < 0xffff) _nextTransient++;
                else _nextTransient = (_nextTransient & ~0xffff) + 0x00020000; // prime tag group
                return _nextTransient;
            }
        }

        //JCS.Public
        public bool isPrivate() {
            // Bit 16 is the lowest bit of the group number, so any odd group counts as private.
            // TRANSIENT_TAG also has this bit set.
            return (_tag & 0x00010000) != 0;
        }
    }
}
