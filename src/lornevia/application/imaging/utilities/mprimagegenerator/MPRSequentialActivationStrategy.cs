/*
 * Drives a batch reformat that walks the generator's plan one image at a time, keeping the current
 * position in currentIndex and the images being worked on in renderImage, currentImage and
 * renderView. Every outside event goes to currentState: the model's action value ("start",
 * "pause", "stop"), the renderer's finish notice and the capture's completion. That state object
 * picks which of the public steps run next and can swap itself out through setState. For each
 * image, reformatNextImage puts a copied plan image into the render view and listens for the
 * renderer's finish operation. Capture completion stores the captured image and a copied
 * presentation in the generator's outputs, then posts a task that hands captureFinished back to
 * the state.
 */
using System;
using System.Windows.Forms;
using java.util;
using lornevia.imaging.volume;
using lornevia.toolkit;
using lornevia.data.model;
using lornevia.data;
using lornevia.imaging;
using lornevia.util;
using lornevia.core;
using com.ms.vjsharp.lang;
namespace lornevia.application
{
	namespace imaging
	{
		namespace utilities
		{
			namespace mprimagegenerator
			{
				/// <summary>
				///  the strategy that reformats in sequential order from first to last image <BR>
				///  and takes the output of the reformat and attaches it to the current position in <BR>
				///  the position data set. <BR>
				/// </summary>
				public class MPRSequentialActivationStrategy : ActivationStrategy
				{
					/// <summary>
					/// Source of the model, plan, renderer and output series that every step reads
					/// or writes.
					/// </summary>
					private MPRImageGenerator generator;
					/// <summary>
					/// Starts at -1; reset sets it to 0. processingComplete turns true once it
					/// reaches the plan length: with 3 plan images, indices 0, 1 and 2 are
					/// reformatted and 3 means done.
					/// </summary>
					private int currentIndex;
					/// <summary>
					/// The string name of the pin containing the completed reformatted image </summary>
					private const string OUTPUT = "#generator.output";
					/// <summary>
					/// The string of the name of the pin to connect the render link. </summary>
					private const string RENDER_PIN = "render";
					/// <summary>
					/// The aspect id of the render finish operation. </summary>
					private const int FINISH_OPERATION_ASPECT = 20;
					/// <summary>
					/// The tag of the transform data set of an image. </summary>
					private const int TRANSFORM_TAG = 537350401;
					/// <summary>
					/// The tag of the first applied transform. </summary>
					private const int APPLY_TAG = 537350400;
					/// <summary>
					/// The tag of the second applied transform. </summary>
					private const int SECONDARY_APPLY_TAG = 537350403;
					/// <summary>
					/// The tags of the renderer's activation links (name, render pin, slice, the
					/// sequence of links) and of the input an applied transform reads. </summary>
					private sealed class DataAspect
					{
						public const int PIN = 1074221056;
						public const int TO = 1074221066;
						public const int PRIORITY = 1074221067;
						public const int LINK = 1074221088;
						public const int ADDRESS = 537350471;
					}
					/// <summary>
					/// The same instance is added in activate and removed in deactivate, so the
					/// removal matches the registration.
					/// </summary>
					private readonly lornevia.data.model.StateChangeListener modelSink;
					private lornevia.imaging.SecondaryCapture secCap;
					/// <summary>
					/// This listener and secCapSink are built once in the constructor and reused
					/// for every image, so each registration must be undone before the next image.
					/// </summary>
					private lornevia.imaging.volume.Renderer3D.FinishOperation.Listener renderFinishSink;
					private lornevia.util.AsyncResult.Listener secCapSink;
					private lornevia.toolkit.Postmaster cachedPostmaster;
					private lornevia.data.DataViewlet renderView;
					private lornevia.data.model.DataNode renderImage;
					private lornevia.data.model.DataNode currentImage;
					/// <summary>
					/// Receives every action and callback; setState replaces it, and it starts as
					/// the idle state.
					/// </summary>
					private MPRSeqActState currentState;
					private bool activated;
					private lornevia.toolkit.Postmaster postmaster()
					{
						// The postmaster is looked up in the imaging context only on first use and
						// cached for later calls.
						if (cachedPostmaster == null)
						{
							cachedPostmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
						}
						Postmaster result = cachedPostmaster;
						return result;
					}
					public MPRSequentialActivationStrategy(MPRImageGenerator inIG)
					{
						currentIndex = - 1;
						modelSink = new MPRSequentialActivationStrategy.ModelChangeListener(this);
						renderFinishSink = new MPRSequentialActivationStrategy.RenderFinishListener(this);
						secCapSink = new MPRSequentialActivationStrategy.CaptureListener(this);
						activated = false;
						generator = inIG;
						currentState = MPRSeqActIdleState.instance();
					}
					public virtual bool isActivated()
					{
						return activated;
					}
					public virtual void  activate()
					{
						activated = true;
						generator.getModel().addListener(modelSink);
						System.String action = generator.getModel().getStringAt(MPRImageGenerator.Model.action, 0, "none");
						// Only a pending "start" is acted on at activation; a model already at
						// "pause" or "stop" triggers nothing until the action changes.
						if ((System.Object) action == (System.Object) "start")
						{
							currentState.start(this);
						}
					}
					public virtual void  update()
					{
						System.String action = generator.getModel().getStringAt(MPRImageGenerator.Model.action, 0, "none");
						if ((System.Object) action == (System.Object) "start")
						{
							currentState.start(this);
						}
						else if ((System.Object) action == (System.Object) "pause")
						{
							currentState.pause(this);
						}
						else if ((System.Object) action == (System.Object) "stop")
						{
							currentState.stop(this);
						}
					}
					public virtual void  deactivate()
					{
						activated = false;
						// The stop action is written before modelSink is removed, so this
						// strategy's listener is still registered when the change is made.
						generator.getModel().setAt(MPRImageGenerator.Model.action, 0, "stop");
						generator.getModel().removeListener(modelSink);
					}
					public virtual MPRImageGenerator imageGenerator()
					{
						return generator;
					}
					public virtual void  setState(MPRSeqActState newState)
					{
						currentState = newState;
					}
					public virtual void  stopRender()
					{
						// Removing renderImage from the view takes it out of the renderer's input.
						renderView.remove(renderImage);
					}
					public virtual void  startCapture()
					{
						ImagingContext context = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
						// The capture is bound to currentImage and fed from renderImage; its
						// result reports to secCapSink, whose completed handler stores the
						// outputs.
						secCap = (SecondaryCapture)context.bind(currentImage, "SecondaryCapture");
						lornevia.util.AsyncResult captureResult = secCap.setSource(renderImage);
						captureResult.notify(secCapSink);
					}
					public virtual void  stopCapture()
					{
						ImagingContext context = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
						// Undoes startCapture's binding and also removes the rendered image from
						// the view.
						context.unbind(currentImage);
						renderView.remove(renderImage);
					}
					public virtual bool processingComplete()
					{
						bool complete = false;
						// Compares against the plan length at call time, not a value saved when
						// the run started.
						if (currentIndex >= generator.getPlan().length(0))
						{
							complete = true;
						}
						return complete;
					}
					public virtual void  incrementCurrentIndex()
					{
						currentIndex++;
					}
					public virtual void  reset()
					{
						currentIndex = 0;
					}
					/// <summary>
					/// Sets up what reformatNextImage needs: a fresh viewlet on the renderer's
					/// render pin, plus an activation link from the generator output pin to that
					/// pin at priority 0. reformatComplete tears both down, so this must run again
					/// before another pass.
					/// </summary>
					public virtual void  createRenderDataView()
					{
						renderView = new lornevia.data.DataViewlet();
						generator.getRenderer3D().port("#RenderPort").connect(RENDER_PIN, renderView);
						DataSet link = ContextBroker.infospace().createDataSet(Config.Activation);
						link.setAt(DataAspect.PIN, 0, OUTPUT);
						link.setAt(DataAspect.TO, 0, RENDER_PIN);
						link.setAt(DataAspect.PRIORITY, 0, 0);
						generator.getRenderer3D().getModel().add(DataAspect.LINK, link);
					}
					public virtual void  reformatNextImage()
					{
						lornevia.data.DataView plan = generator.getPlan();
						lornevia.data.model.DataSet model = generator.getModel();
						int progressTag = MPRImageGenerator.Model.progress;
						// Progress is reported as [current index, total]; with 5 images the third
						// reformat writes [2, 5], and reformatComplete writes [5, 5].
						int[] progress = new int[]{currentIndex, plan.length(0)};
						model.set(progressTag, progress);
						// renderImage is a copy with its apply transforms reading "input", and
						// putting it into renderView hands it to the renderer. currentImage is a
						// separate copy of the same plan image and later becomes the capture
						// target and the stored output.
						renderImage = createOutputImage(currentIndex);
						renderView.put(renderImage, null);
						currentImage = (DataNode) generator.getPlan().image(new DataPoint(currentIndex)).copy();
						Renderer3D renderer = generator.getRenderer3D();
						Renderer3D.FinishOperation finishOperation = (Renderer3D.FinishOperation) renderImage.aspects(renderer.context()).get(FINISH_OPERATION_ASPECT);
						// If the renderer gives no finish operation for this image, no listener is
						// attached, so opFinished is not called for it.
						if (finishOperation != null)
						{
							finishOperation.addListener(renderFinishSink);
						}
					}
					public virtual void  reformatComplete()
					{
						lornevia.data.DataView plan = generator.getPlan();
						lornevia.data.model.DataSet model = generator.getModel();
						int progressTag = MPRImageGenerator.Model.progress;
						int[] progress = new int[]{plan.length(0), plan.length(0)};
						model.set(progressTag, progress);
						// Resetting the action to "none" means a later "start" is a real change
						// that modelSink will see.
						generator.getModel().setAt(MPRImageGenerator.Model.action, 0, "none");
						generator.getRenderer3D().port("#RenderPort").disconnect(RENDER_PIN);
						lornevia.data.model.DataSet rendererModel = generator.getRenderer3D().getModel();
						DataAttribute links = rendererModel.get(DataAspect.LINK);
						if (links != null)
						{
							DataSet[] linkSets = (DataSet[]) links.toArray();
							for (int i = 0; i < linkSets.Length; i++)
							{
								// The pin name is matched ignoring case, and the loop stops at the
								// first match, so only one link with that pin is removed.
								if (StringImpl.equalsIgnoreCase(linkSets[i].getStringAt(DataAspect.PIN, 0, ""), OUTPUT))
								{
									rendererModel.remove(DataAspect.LINK, linkSets[i]);
									break;
								}
							}
						}
						// Clearing the view means reformatNextImage and stopRender need
						// createRenderDataView to run first.
						renderView = null;
					}
					private DataNode createOutputImage(int index)
					{
						// The plan image is copied so that re-addressing its transforms leaves the
						// plan itself unchanged.
						DataNode image = (DataNode) generator.getPlan().image(new DataPoint(index)).copy();
						DataSet transform = image.getDataSetAt(TRANSFORM_TAG, 0, null);
						if (transform != null)
						{
							DataSet apply = transform.getDataSetAt(APPLY_TAG, 0, null);
							if (apply != null)
							{
								// The primary and secondary apply transforms both get the "input"
								// address; if either one is missing, it is skipped.
								apply.setAt(DataAspect.ADDRESS, 0, "input");
							}
							DataSet secondaryApply = transform.getDataSetAt(SECONDARY_APPLY_TAG, 0, null);
							if (secondaryApply != null)
							{
								secondaryApply.setAt(DataAspect.ADDRESS, 0, "input");
							}
						}
						return image;
					}
					private DataNode createOutputPresentation()
					{
						DataNode presentation = null;
						// The presentation comes from the slice at currentIndex, the same slice
						// as currentImage.
						int slice = currentIndex;
						// A copy is taken so that adding it to the output series does not move the
						// plan's own presentation.
						presentation = (DataNode) generator.getPlan().presentation(new DataPoint(slice)).copy();
						return presentation;
					}
					private void  opFinished()
					{
						currentState.opFinished(this);
					}
					private void  captureFinished()
					{
						currentState.captureFinished(this);
					}
					public class ModelChangeListener : lornevia.data.model.StateChangeListener
					{
						public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
						{
							for (int i = 0; i < e.size(); i++)
							{
								if (e.get(i) is lornevia.data.model.AttributeStateChange)
								{
									AttributeStateChange change = (AttributeStateChange) e.get(i);
									// Only changes to the action tag trigger update; other model
									// changes in the same event are ignored.
									if (change.tag() == MPRImageGenerator.Model.action)
									{
										outer.update();
									}
								}
							}
						}
						private MPRSequentialActivationStrategy outer;
						public ModelChangeListener(MPRSequentialActivationStrategy strategy)
						{
							outer = strategy;
						}
					}
					public class RenderFinishListener : lornevia.imaging.volume.Renderer3D.FinishOperation.Listener
					{
						public virtual void occurred(lornevia.data.model.DataSet image, lornevia.data.model.Context context)
						{
							Renderer3D.FinishOperation finishOperation = (Renderer3D.FinishOperation) image.aspects(context).get(FINISH_OPERATION_ASPECT);
							if (finishOperation != null)
							{
								// The shared sink detaches from this image's finish operation
								// before forwarding, so it is not left attached to a finished
								// image when the next one registers it.
								finishOperation.removeListener(this);
							}
							outer.opFinished();
						}
						private MPRSequentialActivationStrategy outer;
						public RenderFinishListener(MPRSequentialActivationStrategy strategy)
						{
							outer = strategy;
						}
					}
					public class CaptureListener : lornevia.util.AsyncResult.Listener
					{
						public virtual void completed(lornevia.util.AsyncResult result)
						{
							// Order matters: the capture is unbound first, then currentImage is
							// paired with a fresh presentation in the output view and added to the
							// output series. The presentation goes into the presentation series
							// only if one exists.
							outer.stopCapture();
							DataNode presentation = outer.createOutputPresentation();
							outer.generator.getOutput().put(outer.currentImage, presentation);
							outer.generator.getOutputSeries().children().add(outer.currentImage);
							if (outer.generator.getOutputPRSeries() != null)
							{
								outer.generator.getOutputPRSeries().children().add(presentation);
							}
							// captureFinished runs from a task posted with a delay argument of
							// 100, not inside this completion callback.
							outer.postmaster().post(new MPRSequentialActivationStrategy.CaptureListener.CaptureFinishedTask(this), 100);
						}
						private MPRSequentialActivationStrategy outer;
						public CaptureListener(MPRSequentialActivationStrategy strategy)
						{
							outer = strategy;
						}
						/// <summary>
						/// Dispatches the capture finished event </summary>
						public class CaptureFinishedTask : java.lang.Runnable
						{
							public virtual void  run()
							{
								// Reaches the strategy through the capture listener that created
								// this task.
								owner.outer.captureFinished();
							}
							private CaptureListener owner;
							public CaptureFinishedTask(CaptureListener listener)
							{
								owner = listener;
							}
						}
					}
				}
			}
		}
	}
}
