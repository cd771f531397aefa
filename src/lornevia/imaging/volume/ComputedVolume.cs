/*
 * Configures a rendered volume whose voxels come from a ComputedSeries and which feeds two
 * ComputedDataPipes: imagePipe, exposed as agility(), and slicePipe, exposed as quality(). The
 * constructor creates one listener object per setting, and initializeDispatcher subscribes them to
 * keys on the series, the host, the classification, box-clip and wedge-clip channels. When fired,
 * each listener reads current values from the host or series and pushes them into the stack
 * interpolator (sinterp) and volume (vol) stages of both pipes, often with a different variant on
 * each pipe. Clipping listeners rebind a current clipping object and then chain to the listener
 * that applies its exporters. Every listener except PixelRescaleListener returns early unless
 * isVolumeRender() is true.
 */
using System;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.volume
{
	using BinaryVolumeTransformer = lornevia.toolkit.imaging.BinaryVolumeTransformer;
	using PixelValueTransformer = lornevia.toolkit.imaging.PixelValueTransformer;
	using StackInterpolator = lornevia.toolkit.imaging.StackInterpolator;
	using ToolkitVolume = lornevia.toolkit.imaging.Volume;
	using BinaryVolumeExporter = lornevia.toolkit.imaging.Topology.BinaryVolumeExporter;
	using ConstraintExporter = lornevia.toolkit.imaging.Topology.ConstraintExporter;
	using PixelTableExporter = lornevia.toolkit.imaging.Topology.PixelTableExporter;
	using StackExporter = lornevia.toolkit.imaging.Topology.StackExporter;
	using VisibilityFilterExporter = lornevia.toolkit.imaging.Topology.VisibilityFilterExporter;
	using Profile = lornevia.toolkit.utility.Profile;
	using DataSet = lornevia.data.model.DataSet;
	using DataEntity = lornevia.data.model.DataEntity;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;

	/// <summary>
	/// The <code>ComputedVolume</code> class provides the base class
	/// implementation for all volumes that are computed by the volume rendering
	/// pipeline, rather than being directly supplied from a series object.
	/// 
	/// </summary>
	/// <seealso cref= ProxyVolume </seealso>
	public class ComputedVolume : Volume
	{
		/// <summary>
		/// Series that supplies the stack and pixel rescale; null until assignSeries runs, and
		/// listeners that depend on it skip their work while it is null.
		/// </summary>
		private ComputedSeries _serie;
		//=====ATTUBUTE=BLOCK======================================================
		private ComputedDataPipe imagePipe;
		/// <summary>
		/// imagePipe above and slicePipe here exist only between createDataPipes and
		/// disposeDataPipes; listeners and setupSinterp dereference them without null checks, so
		/// they must only fire inside that window.
		/// </summary>
		private ComputedDataPipe slicePipe;

		//=====LISTENER=FIELDS=====================================================
		private readonly StateChangeListener updateInterpolation;

		/// <summary>
		/// Reads eight cubic filter coefficients from the series host under key 537350771 and sends
		/// them to both sinterps.
		/// </summary>
		private readonly StateChangeListener updateInterpolationCubicFilter;


		/// <summary>
		/// Fired by host key 537350752 and also by PixelRescaleListener, because the range it reads
		/// is converted through the series' pixel rescale.
		/// </summary>
		private readonly StateChangeListener updateDRC;


		/// <summary>
		/// Fired by the two classification keys, by updateClassifications and by
		/// PixelRescaleListener.
		/// </summary>
		private readonly StateChangeListener updateOpacityModulationMap;


		/// <summary>
		/// Box clipping now bound, or null; while bound, this volume is its parent and its box-clip
		/// channel is forwarded to this volume's listenerHub.
		/// </summary>
		private BoxClipping currentBoxClipping;
		private readonly StateChangeListener updateBoxClipping;


		/// <summary>
		/// Wedge clipping now bound, or null; its wedge-clip channel is forwarded to listenerHub
		/// the same way as the box clipping's.
		/// </summary>
		private WedgeClipping currentWedgeClipping;
		private readonly StateChangeListener updateWedgeClipping;


		/// <summary>
		/// While bound, this clipping's aspectSensors events go straight to updateBv rather than
		/// through listenerHub.
		/// </summary>
		private BinaryClipping currentBinaryClipping;
		private readonly StateChangeListener updateBinaryClipping;

		/// <summary>
		/// Post-process binary clipping; its aspectSensors events go to updateVf because its
		/// exporters end up as visibility filters, not as binary volumes.
		/// </summary>
		private BinaryClipping currentBinaryClippingPostProcess;
		private readonly StateChangeListener updateBinaryClippingPostProcess;

		/// <summary>
		/// Applies the box clipping's constraint exporters; fired by box-clip keys 0 and 1 and
		/// chained from BoxClippingListener.
		/// </summary>
		private readonly StateChangeListener updateLim3;

		private readonly StateChangeListener updateBv;
		/// <summary>
		/// Created together on first need in VisibilityFilterListener and reused afterwards, which
		/// is why that listener tests only qualityBvf for null.
		/// </summary>
		private BinaryVolumeTransformer agilityBvf;
		private BinaryVolumeTransformer qualityBvf;

		/// <summary>
		/// Shared by wedge clipping and post-process binary clipping, since both feed the single
		/// visibility filter slot on each pipe.
		/// </summary>
		private readonly StateChangeListener updateVf;

		/// <summary>
		/// Subscribed to host keys 537350759 (policy name) and 537350760 (policy parameters).
		/// </summary>
		private readonly StateChangeListener updateGradientPolicy;
		/// <summary>
		/// Public, unlike the other listeners, so code outside this class can fire it directly.
		/// </summary>
		public readonly StateChangeListener updateGradientMagnitudeScale;

		/// <summary>
		/// Subscribed to series keys 6, 7, 8 and 14; key 14 is also read by setupSinterp as a scale
		/// factor.
		/// </summary>
		private readonly StateChangeListener updatePixelRescale;

		public override Series series()
		{
		   return _serie;
		}

		/// <summary>
		/// quality() returns slicePipe and agility() returns imagePipe; every listener below
		/// follows this pairing when it gives the two pipes different settings.
		/// </summary>
		public override DataPipe quality()
		{
		   return this.slicePipe;
		}

		public override DataPipe agility()
		{
		   return this.imagePipe;
		}

		/// <summary>
		/// Constructs a default <code>ComputedVolume</code> object.
		/// 
		/// </summary>
		public ComputedVolume(DataSet host, VolumeContext factory)
		  : base(host, factory)
		{
		  // Each listener field is assigned before baseInit is called, so any override reached
		  // during base initialization, such as initializeDispatcher, finds them non-null.
		  this._serie = null;

		//=======LISTENER=INSTANTIATION=BLOCK======================================
		  updateInterpolation = new InterpolationListener(this);
		  updateInterpolationCubicFilter = new CubicFilterListener(this);
		  updateDRC = new DisplayRangeListener(this);
		  updateOpacityModulationMap = new OpacityModulationMapListener(this);
		  currentBoxClipping = null;
		  updateBoxClipping = new BoxClippingListener(this);
		  currentWedgeClipping = null;
		  updateWedgeClipping = new WedgeClippingListener(this);
		  currentBinaryClipping = null;
		  updateBinaryClipping = new BinaryClippingListener(this);
		  currentBinaryClippingPostProcess = null;
		  updateBinaryClippingPostProcess = new BinaryClippingPostProcessListener(this);
		  updateLim3 = new BoxConstraintListener(this);
		  updateBv = new BinaryVolumeListener(this);
		  updateVf = new VisibilityFilterListener(this);
		  updateGradientPolicy = new GradientPolicyListener(this);
		  updateGradientMagnitudeScale = new GradientMagnitudeScaleListener(this);
		  updatePixelRescale = new PixelRescaleListener(this);

		  baseInit(host, factory);
		}

		/// <summary>
		/// Configure this ComputedVolume's StateChangeDispatcher.
		/// </summary>
		public override void initializeDispatcher()
		{
		  // Base subscriptions are set up first; the ones below are added to the same dispatcher.
		  base.initializeDispatcher();
		  Dispatcher dispatcher_Renamed = dispatcher();

		  // Series-channel keys: four separate keys all route to updatePixelRescale, so a change
		  // to any of them rebuilds the sinterp setup, display range and opacity maps.
		  dispatcher_Renamed.addListener("volume:Series",537350770,updateInterpolation);
		  dispatcher_Renamed.addListener("volume:Series",537350771,updateInterpolationCubicFilter);
		  dispatcher_Renamed.addListener("volume:Series",6,updatePixelRescale);
		  dispatcher_Renamed.addListener("volume:Series",7,updatePixelRescale);
		  dispatcher_Renamed.addListener("volume:Series",8,updatePixelRescale);
		  dispatcher_Renamed.addListener("volume:Series",14,updatePixelRescale);

		  // Host-channel keys; the policy name and its parameters share one listener because
		  // setGradient takes both together.
		  dispatcher_Renamed.addListener(hostName,537350752,updateDRC);
		  dispatcher_Renamed.addListener(hostName,537350759,updateGradientPolicy);
		  dispatcher_Renamed.addListener(hostName,537350760,updateGradientPolicy);
		  dispatcher_Renamed.addListener(hostName,537350764,updateGradientMagnitudeScale);

		  // Each of these host keys holds the data set of one clipping; a change makes the
		  // matching listener rebind it.
		  dispatcher_Renamed.addListener(hostName,537350758,updateBoxClipping);
		  dispatcher_Renamed.addListener(hostName,537350761,updateWedgeClipping);
		  dispatcher_Renamed.addListener(hostName,537350762,updateBinaryClipping);
		  dispatcher_Renamed.addListener(hostName,537350763,updateBinaryClippingPostProcess);


		  // Both classification keys route to one listener, because a modulation map needs a range
		  // and bounds from the same classification.
		  dispatcher_Renamed.addListener("volume:Classification",537350792,updateOpacityModulationMap);
		  dispatcher_Renamed.addListener("volume:Classification",537350793,updateOpacityModulationMap);


		  // These box-clip events arrive through the listenerHub forwarding that
		  // BoxClippingListener installs on the bound clipping.
		  dispatcher_Renamed.addListener("volume:BoxClip",0,updateLim3);
		  dispatcher_Renamed.addListener("volume:BoxClip",1,updateLim3);


		  // Wedge-clip events arrive through the forwarding that WedgeClippingListener installs.
		  dispatcher_Renamed.addListener("volume:WedgeClip",5,updateVf);
		  dispatcher_Renamed.addListener("volume:WedgeClip",6,updateVf);
		}

		/// <summary>
		/// Returns the box clipping currently bound to this volume.
		/// </summary>
		public virtual BoxClipping boxClipping()
		{
		   return currentBoxClipping;
		}
		/// <summary>
		/// Returns the wedge clipping currently bound to this volume.
		/// </summary>
		public virtual WedgeClipping wedgeClipping()
		{
		   return currentWedgeClipping;
		}
		/// <summary>
		/// Returns the binary clipping currently bound to this volume.
		/// </summary>
		public virtual BinaryClipping binaryClipping()
		{
		   return currentBinaryClipping;
		}
		/// <summary>
		/// Returns the post-process binary clipping currently bound to this volume.
		/// </summary>
		public virtual BinaryClipping binaryClippingPostProcess()
		{
		   return currentBinaryClippingPostProcess;
		}

		/// <summary>
		/// Null source and event are acceptable here because the opacity listener reads neither.
		/// </summary>
		public override void updateClassifications()
		{
		  updateOpacityModulationMap.occurred(null, null);
		}

		/// <summary>
		/// Must run before setDataPipeAttributes, connectDataPipes or any listener, since all of
		/// them dereference both pipes.
		/// </summary>
		public override void createDataPipes()
		{
		  imagePipe = new ComputedDataPipe(connection(), true);
		  slicePipe = new ComputedDataPipe(connection(), false);
		}

		/// <summary>
		/// The six set calls sit between beginUpdate and endUpdate, with endUpdate in finally so
		/// the host update is closed even if a set throws; even slots receive slicePipe stages and
		/// odd slots imagePipe stages.
		/// </summary>
		public override void setDataPipeAttributes()
		{
		  host().beginUpdate();
		  try
		  {
		    set(0, slicePipe.sinterp());
		    set(2, slicePipe.vol());
		    set(4, slicePipe.mclvol());

		    set(1, imagePipe.sinterp());
		    set(3, imagePipe.vol());
		    set(5, imagePipe.mclvol());
		  }
		  finally
		  {
		    host().endUpdate();
		  }
		}

		/// <summary>
		/// Removes the same six slots that setDataPipeAttributes filled, the imagePipe slots first;
		/// unlike set, these calls are not bracketed by begin/endUpdate.
		/// </summary>
		public override void removeDataPipeAttributes()
		{

		  remove(1);
		  remove(3);
		  remove(5);

		  remove(0);
		  remove(2);
		  remove(4);
		}

		/// <summary>
		/// Each pipe is null-checked and cleared, so calling this twice disposes each pipe once.
		/// </summary>
		public override void disposeDataPipes()
		{
		  if (imagePipe != null)
		  {
		    imagePipe.dispose();
		    imagePipe = null;
		  }

		  if (slicePipe != null)
		  {
		    slicePipe.dispose();
		    slicePipe = null;
		  }
		}

		/// <summary>
		/// The "series" to use for a ComputedVolume will be passed in as its parent.
		/// </summary>
		/// <seealso cref= ImagingAspect#getParents() </seealso>
		public override Series findSeries()
		{
		  // Scans parents in order; only Image parents are asked, and the first non-null series
		  // returned wins, so with no matching parent the result is null.
		  Series select = null;
		  ImagingAspect[] parentsArray = ((this is ImagingAspect) ? ((ImagingAspect)this) : null).getParents();
		  for (int i = 0; i < parentsArray.Length; i++)
		  {
		    if (parentsArray[i] is Image)
		    {
		      select = (Series)((Image)parentsArray[i]).getSeries(seriesInstance());
		      if (select != null)
		      {
		          break;
		      }
		    }
		  }

		  return select;
		}

		/// <summary>
		/// Passes the series to each bound clipping and skips the unbound ones; the clipping
		/// listeners do the same when they bind a new clipping.
		/// </summary>
		public override void setSeriesForClippings(Series series)
		{
		  if (currentBoxClipping != null)
		  {
		    currentBoxClipping.setSeries(series);
		  }

		  if (currentWedgeClipping != null)
		  {
		    currentWedgeClipping.setSeries(series);
		  }

		  if (currentBinaryClipping != null)
		  {
		    currentBinaryClipping.setSeries(series);
		  }

		  if (currentBinaryClippingPostProcess != null)
		  {
		    currentBinaryClippingPostProcess.setSeries(series);
		  }
		}

		/// <summary>
		/// The cast makes a series that is not a ComputedSeries throw InvalidCastException; null
		/// passes through and clears the field.
		/// </summary>
		public override void assignSeries(Series series)
		{
		  this.assignSeries((ComputedSeries) series);
		}

		private void assignSeries(ComputedSeries series)
		{
		  // Only stores the series; pipes are not reconnected and no listener is fired here.
		  this._serie = series;
		}



		/// <summary>
		/// Connects all the data pipes to their inputs.
		/// </summary>
		public override void connectDataPipes(bool connect)
		{
		  // Only connect the "fast" when tumbling.
		  connectDataPipe(imagePipe, connect && isInteractive());

		  // Always connect the "slow".
		  connectDataPipe(slicePipe, connect);
		}

		/// <summary>
		/// Connects the given data pipe to its inputs.
		/// </summary>
		public override void connectDataPipe(DataPipe pipe, bool connect)
		{
		  // Same cast rule as assignSeries: the pipe must be a ComputedDataPipe or null.
		  this.connectDataPipe((ComputedDataPipe) pipe, connect);
		}

		private void connectDataPipe(ComputedDataPipe pipe, bool connect)
		{
		  // A null pipe is a no-op; otherwise the stack is attached only when rendering is on,
		  // connect is true and a series exists, and in all other cases the sinterp input is
		  // replaced with null.
		  if (pipe == null)
		  {
		  }
		  else if (isVolumeRender() && connect && _serie != null)
		  {
		    // setupSinterp reconfigures the sinterps of both pipes, not only this one, so
		    // connecting either pipe refreshes both.
		    pipe.sinterp().addInput(_serie.stack());

		    // Update with series.
		    setupSinterp();
		  }
		  else
		  {
		    pipe.sinterp().addInput((StackExporter)null);
		  }
		}

		  /// <summary>
		  /// For series with more than 12 stored bits and the factory setting volume.downsample
		  /// true, both sinterps resample to Unsigned12 through one shared PixelValueTransformer
		  /// with a two-point ramp; otherwise both revert to NoChange and drop their transformer.
		  /// Example: stored range 0..65535 with series key 14 set to 0.5 gives ramp points (0, 0)
		  /// and (32767.5, 1).
		  /// </summary>
		  private void setupSinterp()
		{

		  if (!isVolumeRender())
		  {
		    return;
		  }

		  if (_serie != null)
		  {
		    PixelValueTransformer pvt = null;
		    PixelRescale rescale = _serie.pixelRescale();

		    // Both conditions must hold; a series with 12 or fewer bits, or downsampling off,
		    // takes the default branch.
		    if (rescale.bitsStored()>12 && ((java.lang.Boolean) factory().get("volume.downsample")).booleanValue())
		    {
		    	  // downsampled Unsigned16 CT's to 12.
		    imagePipe.sinterp().setResampleFormat(StackInterpolator.ResampleFormat.Unsigned12);

		    slicePipe.sinterp().setResampleFormat(StackInterpolator.ResampleFormat.Unsigned12);

		    // Reuses the transformer already on imagePipe's sinterp so repeated calls update it in
		    // place instead of stacking new ones.
		    pvt = (PixelValueTransformer) imagePipe.sinterp().getPixelValueTransformer();
		    if (pvt==null)
		      pvt = PixelValueTransformer.newInstance(connection());

		    Profile prof = new Profile(Profile.ShapePolicy.Ramp,Profile.BoundaryPolicy.Continuous,2);
		    float offsetTotal = rescale.minStoredValue();
		    float rangeTotal = rescale.maxStoredValue();
		    // Series key 14 is optional; when absent, the ramp spans the unscaled stored range.
		    java.lang.Float csiO = (java.lang.Float)_serie.get(14);
		    if (csiO!=null) {
		    	offsetTotal *= csiO.floatValue();
		    	rangeTotal *= csiO.floatValue();
		    }
		    // The second point uses the maximum stored value itself, not a width, so the ramp maps
		    // the minimum to 0 and the maximum to 1.
		    prof.append(offsetTotal,0f);
		    prof.append(rangeTotal,1f);
		    pvt.set(prof);

		    // Attach.
		    if ((PixelValueTransformer) imagePipe.sinterp().getPixelValueTransformer() != pvt)
		    {
		      // Attached only when the transformer was just created; both sinterps share the same
		      // instance, so later updates to it reach both.
		      imagePipe.sinterp().addInput(pvt);
		      slicePipe.sinterp().addInput(pvt);
		    }
		    }
		    else
		    {
		     // Default..
		    imagePipe.sinterp().setResampleFormat(StackInterpolator.ResampleFormat.NoChange);

		    slicePipe.sinterp().setResampleFormat(StackInterpolator.ResampleFormat.NoChange);

		    // Detach.
		    imagePipe.sinterp().addInput((PixelTableExporter)null);
		    slicePipe.sinterp().addInput((PixelTableExporter)null);
		    }
		  }
		}

		public override void saveVolumeData(String filename)
		{
		}

		/// <summary>
		/// Maps the interpolation name, read case-insensitively from the series host under key
		/// 537350770, to sinterp and vol policies per pipe.
		/// </summary>
		public class InterpolationListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner._serie != null)
		    {
		      // Reads from the series host, not from this volume's host, and defaults to
		      // FAST_LINEAR when the key is missing.
		      String tmp = owner._serie.host().getStringAt(537350770,0,"FAST_LINEAR");

		      StackInterpolator.InterpolationPolicy slowSinterp;
		      StackInterpolator.InterpolationPolicy fastSinterp;
		      ToolkitVolume.InterpolationPolicy slowInterp;
		      ToolkitVolume.InterpolationPolicy fastInterp;

		      // LINEAR: both sinterps use LinearNone; the volume stage is FastLinear on imagePipe
		      // and Linear on slicePipe.
		      if (StringImpl.equalsIgnoreCase(tmp,"LINEAR"))
		      {
		        slowSinterp = StackInterpolator.InterpolationPolicy.LinearNone;
		        fastSinterp = StackInterpolator.InterpolationPolicy.LinearNone;

		        fastInterp = ToolkitVolume.InterpolationPolicy.FastLinear;
		        slowInterp = ToolkitVolume.InterpolationPolicy.Linear;

		      }
		      else if (StringImpl.equalsIgnoreCase(tmp,"CUBIC"))
		      {
		        // CUBIC: only slicePipe's sinterp uses CubicCubic, with its vol stage set to None;
		        // imagePipe keeps LinearNone and FastLinear.
		        slowSinterp = StackInterpolator.InterpolationPolicy.CubicCubic;
		        fastSinterp = StackInterpolator.InterpolationPolicy.LinearNone;

		        fastInterp = ToolkitVolume.InterpolationPolicy.FastLinear;
		        slowInterp = ToolkitVolume.InterpolationPolicy.None;

		      }
		      else if (StringImpl.equalsIgnoreCase(tmp,"NN"))
		      {
		        slowSinterp = StackInterpolator.InterpolationPolicy.NearestNeighborNone;
		        fastSinterp = StackInterpolator.InterpolationPolicy.NearestNeighborNone;

		        fastInterp = ToolkitVolume.InterpolationPolicy.None;
		        slowInterp = ToolkitVolume.InterpolationPolicy.None;
		      }
		      else
		      {
		        // Any other value, including the FAST_LINEAR default, puts LinearNone and
		        // FastLinear on both pipes.
		        slowSinterp = StackInterpolator.InterpolationPolicy.LinearNone;
		        fastSinterp = StackInterpolator.InterpolationPolicy.LinearNone;

		        fastInterp = ToolkitVolume.InterpolationPolicy.FastLinear;
		        slowInterp = ToolkitVolume.InterpolationPolicy.FastLinear;
		      }

		      owner.imagePipe.sinterp().setInterpolationPolicy(fastSinterp);
		      owner.slicePipe.sinterp().setInterpolationPolicy(slowSinterp);

		      owner.imagePipe.vol().setInterpolationPolicy(fastInterp);
		      owner.slicePipe.vol().setInterpolationPolicy(slowInterp);
		    }
		  }

		  public InterpolationListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		public class CubicFilterListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Skips without a series; otherwise both pipes receive the same coefficient arrays.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner._serie != null)
		    {
		      double[] cf = {owner._serie.host().getDoubleAt(537350771, 0,  0.75), owner._serie.host().getDoubleAt(537350771, 1,  -1.25),
		             owner._serie.host().getDoubleAt(537350771, 2,    0),   owner._serie.host().getDoubleAt(537350771, 3,  0.5),
		             owner._serie.host().getDoubleAt(537350771, 4, 0.25), owner._serie.host().getDoubleAt(537350771, 5, 1.25),
		             owner._serie.host().getDoubleAt(537350771, 6,    2), owner._serie.host().getDoubleAt(537350771, 7,    1)};

		      // Entries 0 to 3 form the XYZ filter and 4 to 7 the W filter. Example: with nothing
		      // stored, XYZ is {0.75, -1.25, 0, 0.5} and W is {0.25, 1.25, 2, 1}.
		      double[] coefXYZ = {cf[0],cf[1],cf[2],cf[3]};
		      double[] coefW   = {cf[4],cf[5],cf[6],cf[7]};

		      owner.imagePipe.sinterp().setCubicFilter(coefXYZ,coefW);
		      owner.slicePipe.sinterp().setCubicFilter(coefXYZ,coefW);
		    }
		  }

		  public CubicFilterListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}



		/// <summary>
		/// Applies the display range as a pixel value transformer.
		/// </summary>
		public class DisplayRangeListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// When host key 537350752 is present, its first two ints are converted from modality to
		  /// LUT values and set as a two-point constant profile with zero boundary on a transformer
		  /// shared by both vol stages; when absent, each pipe's transformer is removed separately.
		  /// The array needs at least two entries.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner._serie != null)
		    {
		      PixelRescale r = owner._serie.pixelRescale();
		      if (owner.host().contains(537350752))
		      {
		        // build for context..
		        int[] lut = new int[0];
		        lut = (int[]) owner.host().get(537350752).toArray();


		        // Reuses imagePipe's existing vol transformer, so only the first call creates one.
		        PixelValueTransformer pvt = (PixelValueTransformer) owner.imagePipe.vol().getPixelValueTransformer();
		        if (pvt==null)
		          pvt = PixelValueTransformer.newInstance(owner.connection());

		        Profile prof = new Profile(Profile.ShapePolicy.Constant,Profile.BoundaryPolicy.Zero,2);

		        prof.append((float)r.lutFromModality(lut[0],owner.factory(),true),1f);
		        prof.append((float)r.lutFromModality(lut[1],owner.factory(),true),1f);

		        pvt.set(prof);

		        // Only imagePipe's transformer is compared; slicePipe is given the same instance
		        // at the same moment.
		        if (owner.imagePipe.vol().getPixelValueTransformer()!=pvt)
		        {
		          owner.imagePipe.vol().addPixelValueTransformer(pvt);
		          owner.slicePipe.vol().addPixelValueTransformer(pvt);
		        }
		      }
		      else
		      {
		        // Remove transformers
		        if (owner.imagePipe.vol().getPixelValueTransformer()!=null)
		          owner.imagePipe.vol().addPixelValueTransformer(null);
		        if (owner.slicePipe.vol().getPixelValueTransformer()!=null)
		          owner.slicePipe.vol().addPixelValueTransformer(null);
		      }
		    }
		  }

		  public DisplayRangeListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		public class OpacityModulationMapListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Both pipes first receive null, then one map is added to each for every classification
		  /// that has both keys 537350792 and 537350793; classifications missing either key
		  /// contribute nothing.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner._serie != null)
		    {

		      owner.imagePipe.vol().addOpacityModulationMap(null);
		      owner.slicePipe.vol().addOpacityModulationMap(null);

		      PixelRescale r = owner._serie.pixelRescale();
		      for (int i = 0; i < owner.classificationList.size(); i++)
		      {
		        DataSet h = ((Classification) owner.classificationList.get(i)).host();
		        if (!h.contains(537350792) || !h.contains(537350793))
		        {
		            continue;
		        }

		        // Defaults come from the series' stored range converted to modality and apply only
		        // when a classification lacks an entry at index 0 or 1.
		        int minDefMod = r.modalityFromStored(r.minStoredValue());
		        int maxDefMod = r.modalityFromStored(r.maxStoredValue());
		        int[] minMax = {h.getIntAt(537350792, 0,  minDefMod), h.getIntAt(537350792, 1,  maxDefMod)};
		        double[] bounds = (double[]) h.get(537350793).toArray();

		        // convert to LUT hndr...
		        int min = r.lutFromModality(minMax[0], owner.factory(), true);
		        int max2 = r.lutFromModality(minMax[1], owner.factory(), true);

		        // Endpoints are ordered after LUT conversion, so a reversed range still gives low
		        // before high. Example: min 900 and max2 200 give a map from 200 to 900.
		        ToolkitVolume.OpacityModulationMap mod = new ToolkitVolume.OpacityModulationMap(min<max2 ? min : max2, min<max2 ? max2 : min, bounds);

		        owner.imagePipe.vol().addOpacityModulationMap(mod);
		        owner.slicePipe.vol().addOpacityModulationMap(mod);
		      }
		    }
		  }

		  public OpacityModulationMapListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}
		/// <summary>
		/// Constraint.
		/// </summary>
		public class BoxClippingListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Binds the data set under host key 537350758 through the factory and compares it with
		  /// the current clipping by reference. On a change, the old clipping loses its parent,
		  /// series and forwarding before the new one receives all three. The constraint update
		  /// runs even when nothing changed.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    BoxClipping bc = (BoxClipping) owner.factory().bind(owner.host().getDataSetAt(537350758,0,null));
		    if (owner.currentBoxClipping != bc)
		    {
		      if (owner.currentBoxClipping!=null)
		      {
		        owner.currentBoxClipping.removeParent(owner);
		        owner.currentBoxClipping.setSeries(null);
		        owner.currentBoxClipping.dispatcher().removeListener("volume:BoxClip",owner.dispatcher().listenerHub);
		      }

		      owner.currentBoxClipping = bc;

		      if (owner.currentBoxClipping!=null)
		      {
		        owner.currentBoxClipping.addParent(owner);
		        owner.currentBoxClipping.setSeries(owner.series());
		        owner.currentBoxClipping.dispatcher().addListener("volume:BoxClip",owner.dispatcher().listenerHub);
		      }
		    }

		    // The sentry is passed as source only for consistency; BoxConstraintListener reads
		    // neither source nor event.
		    owner.updateLim3.occurred(owner.currentBoxClipping == null ? null : owner.currentBoxClipping.sentry(), null);
		  }

		  public BoxClippingListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}
		/// <summary>
		/// Constraint.
		/// </summary>
		public class WedgeClippingListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Same rebinding steps as the box clipping for host key 537350761, then updateVf,
		  /// because the wedge supplies visibility filter exporters.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    WedgeClipping wc = (WedgeClipping) owner.factory().bind(owner.host().getDataSetAt(537350761,0,null));
		    if (owner.currentWedgeClipping != wc)
		    {
		      if (owner.currentWedgeClipping!=null)
		      {
		        owner.currentWedgeClipping.removeParent(owner);
		        owner.currentWedgeClipping.setSeries(null);
		        owner.currentWedgeClipping.dispatcher().removeListener("volume:WedgeClip",owner.dispatcher().listenerHub);
		      }

		      owner.currentWedgeClipping = wc;

		      if (owner.currentWedgeClipping!=null)
		      {
		        owner.currentWedgeClipping.addParent(owner);
		        owner.currentWedgeClipping.setSeries(owner.series());
		        owner.currentWedgeClipping.dispatcher().addListener("volume:WedgeClip",owner.dispatcher().listenerHub);
		      }
		    }

		    owner.updateVf.occurred(owner.currentWedgeClipping==null?null:owner.currentWedgeClipping.sentry(),null);
		  }

		  public WedgeClippingListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}
		/// <summary>
		/// Constraint.
		/// </summary>
		public class BinaryClippingListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Same rebinding for host key 537350762, except that updateBv subscribes to the
		  /// clipping's own host name; removal uses the old clipping's name, so it must happen
		  /// before the field is replaced.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    BinaryClipping bc = (BinaryClipping)owner.factory().bind(owner.host().getDataSetAt(537350762,0,null));
		    if (owner.currentBinaryClipping!=bc)
		    {
		      if (owner.currentBinaryClipping!=null)
		      {
		        owner.currentBinaryClipping.removeParent(owner);
		        owner.currentBinaryClipping.setSeries(null);
		        owner.currentBinaryClipping.dispatcher().removeListener(owner.currentBinaryClipping.host().name(),BinaryClipping.aspectSensors,owner.updateBv);
		      }

		      owner.currentBinaryClipping = bc;

		      if (owner.currentBinaryClipping!=null)
		      {
		        owner.currentBinaryClipping.addParent(owner);
		        owner.currentBinaryClipping.setSeries(owner.series());
		        owner.currentBinaryClipping.dispatcher().addListener(owner.currentBinaryClipping.host().name(),BinaryClipping.aspectSensors,owner.updateBv);
		      }
		    }

		    owner.updateBv.occurred(owner.currentBinaryClipping == null ? null : owner.currentBinaryClipping.sentry(),null);
		  }

		  public BinaryClippingListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}
		/// <summary>
		/// Constraint.
		/// </summary>
		public class BinaryClippingPostProcessListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Same as BinaryClippingListener for host key 537350763, but wired to updateVf, so both
		  /// this clipping's sensor events and a rebind refresh the visibility filters.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    BinaryClipping bc = (BinaryClipping)owner.factory().bind(owner.host().getDataSetAt(537350763,0,null));
		    if (owner.currentBinaryClippingPostProcess!=bc)
		    {
		      if (owner.currentBinaryClippingPostProcess!=null)
		      {
		        owner.currentBinaryClippingPostProcess.removeParent(owner);
		        owner.currentBinaryClippingPostProcess.setSeries(null);
		        owner.currentBinaryClippingPostProcess.dispatcher().removeListener(owner.currentBinaryClippingPostProcess.host().name(),BinaryClipping.aspectSensors,owner.updateVf);
		      }

		      owner.currentBinaryClippingPostProcess = bc;

		      if (owner.currentBinaryClippingPostProcess!=null)
		      {
		        owner.currentBinaryClippingPostProcess.addParent(owner);
		        owner.currentBinaryClippingPostProcess.setSeries(owner.series());
		        owner.currentBinaryClippingPostProcess.dispatcher().addListener(owner.currentBinaryClippingPostProcess.host().name(),BinaryClipping.aspectSensors,owner.updateVf);
		      }
		    }

		    owner.updateVf.occurred(owner.currentBinaryClippingPostProcess == null ? null : owner.currentBinaryClippingPostProcess.sentry(),null);
		  }

		  public BinaryClippingPostProcessListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		/// <summary>
		/// Applies the box clipping constraints to both pipes.
		/// 
		/// </summary>
		public class BoxConstraintListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// imagePipe gets the clipping's exporter at index 1 and slicePipe the one at index 0;
		  /// with no clipping, both constraints are set to null.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner.currentBoxClipping != null)
		    {
		      owner.imagePipe.vol().addConstraint((ConstraintExporter)owner.currentBoxClipping.get(1));
		      owner.slicePipe.vol().addConstraint((ConstraintExporter)owner.currentBoxClipping.get(0));
		    }
		    else
		    {
		      owner.imagePipe.vol().addConstraint(null);
		      owner.slicePipe.vol().addConstraint(null);
		    }
		  }

		  public BoxConstraintListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		/// <summary>
		/// BinaryClipping object.
		/// 
		/// </summary>
		public class BinaryVolumeListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// imagePipe gets exporter index 3 and slicePipe index 2; with no binary clipping, both
		  /// binary volumes are set to null.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    if (owner.currentBinaryClipping != null)
		    {
		      owner.imagePipe.vol().addBinaryVolume((BinaryVolumeExporter)owner.currentBinaryClipping.get(3));
		      owner.slicePipe.vol().addBinaryVolume((BinaryVolumeExporter)owner.currentBinaryClipping.get(2));
		    }
		    else
		    {
		      owner.imagePipe.vol().addBinaryVolume(null);
		      owner.slicePipe.vol().addBinaryVolume(null);
		    }
		  }

		  public BinaryVolumeListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		/// <summary>
		/// Binary and wedge clipping visibility...
		/// 
		/// </summary>
		public class VisibilityFilterListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Chooses one of three sources for both pipes: wedge exporters (index 6 for imagePipe, 5
		  /// for slicePipe), otherwise post-process binary exporters (3 and 2) wrapped in
		  /// transformers, otherwise null.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    VisibilityFilterExporter wcv = null;
		    VisibilityFilterExporter wcvSlice = null;
		    BinaryVolumeExporter wcbvImg = null;
		    BinaryVolumeExporter wcbvSlice = null;

		    if (owner.currentWedgeClipping != null)
		    {
		      wcv = (VisibilityFilterExporter)owner.currentWedgeClipping.get(6);
		      wcvSlice = (VisibilityFilterExporter)owner.currentWedgeClipping.get(5);
		    }

		    if (owner.currentBinaryClippingPostProcess != null)
		    {
		      wcbvImg = (BinaryVolumeExporter)owner.currentBinaryClippingPostProcess.get(3);
		      wcbvSlice = (BinaryVolumeExporter)owner.currentBinaryClippingPostProcess.get(2);
		    }

		    // Visibility filter has precedence over binary volume.
		    if (wcv != null || wcvSlice != null)
		    {
		      // Both pipes are set whenever either wedge exporter exists, so a pipe whose own
		      // exporter is null gets a null filter.
		      owner.imagePipe.vol().addVisibilityFilter(wcv);
		      owner.slicePipe.vol().addVisibilityFilter(wcvSlice);
		    }
		    else if (wcbvImg!=null || wcbvSlice!=null)
		    {
		      // Delta priorities of 1 and -2 are set once at creation and kept across later calls.
		      if (owner.qualityBvf==null)
		      {
		        owner.agilityBvf = BinaryVolumeTransformer.newInstance(owner.connection());
		        owner.agilityBvf.setDeltaPriority(1);
		        owner.qualityBvf = BinaryVolumeTransformer.newInstance(owner.connection());
		        owner.qualityBvf.setDeltaPriority(   -2);
		      }

		      // Inputs are set on every call so the transformers follow the clipping now bound,
		      // even when only one exporter is non-null.
		      owner.agilityBvf.setInput(wcbvImg);
		      owner.qualityBvf.setInput(wcbvSlice);
		      owner.imagePipe.vol().addVisibilityFilter(owner.agilityBvf);
		      owner.slicePipe.vol().addVisibilityFilter(owner.qualityBvf);
		    }
		    else // Don't forget to remove them when the clipping goes away!!!
		    {
		      owner.imagePipe.vol().addVisibilityFilter(null);
		      owner.slicePipe.vol().addVisibilityFilter(null);
		    }
		  }

		  public VisibilityFilterListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		public class GradientPolicyListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Reads the policy name case-insensitively from host key 537350759; any unrecognized or
		  /// missing name falls back to CentralDifference. Parameters come from host key 537350760,
		  /// or an empty array when it is absent.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    ToolkitVolume.GradientPolicy policy;
		    String type = owner.host().getStringAt(537350759,0,"CENTRAL_DIFFERENCE");
		    if (StringImpl.equalsIgnoreCase(type,"PLANAR_SOBEL"))
		    {
		      policy = ToolkitVolume.GradientPolicy.PlanarSobel;
		    }
		    else if (StringImpl.equalsIgnoreCase(type,"SOBEL"))
		    {
		      policy = ToolkitVolume.GradientPolicy.Sobel;
		    }
		    else if (StringImpl.equalsIgnoreCase(type,"ADAPTIVE_CENTRAL_DIFFERENCE"))
		    {
		      policy = ToolkitVolume.GradientPolicy.AdaptiveCentralDifference;
		    }
		    else if (StringImpl.equalsIgnoreCase(type,"ADAPTIVE_SOBEL"))
		    {
		      policy = ToolkitVolume.GradientPolicy.AdaptiveSobel;
		    }
		    else if (StringImpl.equalsIgnoreCase(type,"CUSTOM_3X3X3"))
		    {
		      policy = ToolkitVolume.GradientPolicy.Custom3x3x3;
		    }
		    else
		    {
		      policy = ToolkitVolume.GradientPolicy.CentralDifference;
		    }

		    double[] param = new double[0];
		    if (owner.host().contains(537350760)) {
		    param = (double[])(owner.host().get(537350760).toArray());
		    }
		    // Only set the gradient policy on the DPipe that renders...
		    owner.slicePipe.vol().setGradient(policy,param);
		  }

		  public GradientPolicyListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		public class GradientMagnitudeScaleListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Host key 537350764 defaults to 128 and, unlike the gradient policy, is applied to both
		  /// pipes.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    if (!owner.isVolumeRender())
		    {
		      return;
		    }

		    int gms = owner.host().getIntAt(537350764,0,128);
		    owner.slicePipe.vol().setGradientMagnitudeScale(gms);
		    owner.imagePipe.vol().setGradientMagnitudeScale(gms);
		  }

		  public GradientMagnitudeScaleListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		}

		public class PixelRescaleListener : StateChangeListener
		{

		  private ComputedVolume owner;
		  /// <summary>
		  /// Has no isVolumeRender check of its own; each call below checks it. setupSinterp runs
		  /// first, then the display range and opacity listeners, which also convert values through
		  /// the series' pixel rescale.
		  /// </summary>
		  public virtual void occurred(Object source, StateChangeEvent e)
		  {
		    owner.setupSinterp();
		    owner.updateDRC.occurred(source, e);
		    owner.updateOpacityModulationMap.occurred(source, e); // factored into opacity!
		  }

		  public PixelRescaleListener(ComputedVolume enclosing)
		  {
		    owner = enclosing;
		  }
		  }
	}

}
