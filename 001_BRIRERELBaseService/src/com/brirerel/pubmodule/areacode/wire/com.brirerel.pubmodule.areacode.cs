/*
 * protobuf-net contracts for the area-code data files. A border model holds an area code and its
 * polygons of integer latitude/longitude points; a city list holds cities, each with a code and
 * one integer point. Tag numbers and the Required flags fix the wire layout, so they must stay in
 * step with the files. Each class keeps unrecognized fields in an extension object through
 * IExtensible.
 */
namespace com.brirerel.pubmodule.areacode.wire
{
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"DJIACBorderLineModel")]
  public class DJIACBorderLineModel : global::ProtoBuf.IExtensible
  {
		/// <summary>
		/// The deserializer needs this parameterless constructor to create instances.
		/// </summary>
		public DJIACBorderLineModel() {}
    
    private string _ac;
    /// <summary>
    /// Field 1 holds the area code; the getter uppercases it when reporting a match.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"ac", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string ac
    {
      get { return _ac; }
      set { _ac = value; }
    }
    /// <summary>
    /// Repeated fields are read-only lists created with the object. The deserializer appends to
    /// them through the getter, so they are never null and an absent field leaves them empty.
    /// </summary>
    private readonly global::System.Collections.Generic.List<DJIACPolygonList> _polygonList = new global::System.Collections.Generic.List<DJIACPolygonList>();
    [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"polygonList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<DJIACPolygonList> polygonList
    {
      get { return _polygonList; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Creates the extension store on demand, only when createIfMissing is true.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"DJIACPolygonList")]
  public class DJIACPolygonList : global::ProtoBuf.IExtensible
  {
		public DJIACPolygonList() {}
    
    /// <summary>
    /// One polygon ring; the point-in-polygon test joins the last point back to the first.
    /// </summary>
    private readonly global::System.Collections.Generic.List<DJIACLatLngPair> _pointList = new global::System.Collections.Generic.List<DJIACLatLngPair>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"pointList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<DJIACLatLngPair> pointList
    {
      get { return _pointList; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"DJIACLatLngPair")]
  public class DJIACLatLngPair : global::ProtoBuf.IExtensible
  {
		public DJIACLatLngPair() {}
    
    private int _lat;
    /// <summary>
    /// Compared directly with positions scaled by transGPS, so points use the same
    /// degrees-times-one-million units. TwosComplement encodes negative values, such as southern
    /// latitudes, as ten-byte varints.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"lat", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int lat
    {
      get { return _lat; }
      set { _lat = value; }
    }
    private int _lng;
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"lng", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int lng
    {
      get { return _lng; }
      set { _lng = value; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"DJIACCityListModel")]
  public class DJIACCityListModel : global::ProtoBuf.IExtensible
  {
		public DJIACCityListModel() {}
    
    private readonly global::System.Collections.Generic.List<DJIACCityModel> _CityList = new global::System.Collections.Generic.List<DJIACCityModel>();
    /// <summary>
    /// Each entry becomes one point in the k-d tree; duplicate codes are expected, one per city.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"CityList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<DJIACCityModel> CityList
    {
      get { return _CityList; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"DJIACCityModel")]
  public class DJIACCityModel : global::ProtoBuf.IExtensible
  {
		public DJIACCityModel() {}
    
    private string _ac;
    /// <summary>
    /// Lowercased to find the code's border file and uppercased in results.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"ac", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string ac
    {
      get { return _ac; }
      set { _ac = value; }
    }
    private int _lat;
    /// <summary>
    /// Stored negated in the tree key, after lng, to match the query key layout.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"lat", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int lat
    {
      get { return _lat; }
      set { _lat = value; }
    }
    private int _lng;
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"lng", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int lng
    {
      get { return _lng; }
      set { _lng = value; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
