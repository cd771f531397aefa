/*
 * Product base that opens and closes a wrapped product as its own state changes. A ready flag
 * records whether the wrapped product is open; reconcile compares it with isReady, which needs a
 * model, a shown state and non-empty active data, and calls open or close only on a change. Model,
 * shown and active-data events all call reconcile, so subclasses supply just the install check and
 * the open and close actions.
 */
using java.lang;
using com.ms.vjsharp.cor;
using lornevia.application.core.interfaces;
using lornevia.c4.utilities;
using lornevia.core;

namespace lornevia.application.plugin
{
	public abstract class ProductWrapperBase : ProductBase
	{
		
		[JavaFlags(4)]
		public bool ready = false;

		[JavaFlags(1028)]
		public abstract bool isWrappedProductInstalled();

		[JavaFlags(1028)]
		public abstract void openWrappedProduct();

		[JavaFlags(1028)]
		public abstract void closeWrappedProduct();

		public ProductWrapperBase() : this(null)
		{
		} //ProductWrapperBase


		public ProductWrapperBase(object parent) : base(parent) 
		{
			ready = false;
		} //ProductWrapperBase


		[JavaFlags(4)]
		public virtual void reconcile()
		{
			// Nothing happens while readiness is unchanged, so open and close are not repeated for
			// the same state.
			if (isReady() != ready)
			{
				ready = isReady();
				if (ready)
				{
					openWrappedProduct();
				}
				else
				{
					closeWrappedProduct();
				}

			}

		} //reconcile


		[JavaFlags(4)]
		public virtual bool isReady()
		{
			bool modeled = getModel() != null;
			bool shown = Result.resolveAsBoolean(getShown());
			bool activated = activeData != null && activeData.content().size() > 0;
			bool ready = modeled && shown && activated;
			return ready;
		} //isReady


		[JavaFlags(4)]
		public override void activeDataChanged()
		{
			base.activeDataChanged();
			// A change of active data closes an open product first, so the reconcile that follows
			// reopens it with the new data if the product is still ready.
			if (this.ready)
			{
				this.ready = false;
				this.closeWrappedProduct();
			}

			this.reconcile();
		} //activeDataChanged


		[JavaFlags(4)]
		public virtual void setWrappedProductWindowHandle(long handle)
		{
			// The handle is stored as an int in the controller DataSet, where getWindow reads it
			// back, defaulting to 0.
			getControllerDataSet().setAt(Product.Model.Controller.window, 0, (int)handle);
		} //setWrappedProductWindowHandle


		public override lornevia.c4.AsyncResult getWindow()
		{
			int defaultHandle = 0;
			lornevia.c4.AsyncResult _result_9 = new CompletedResult(this, WindowingUtil.windowToString(new java.lang.Integer(getControllerDataSet().getIntAt(Product.Model.Controller.window, 0, defaultHandle))));
			return _result_9;
		} //getWindow


		[JavaFlags(4)]
		public override void modelConnected(Pin pin)
		{
			base.modelConnected(pin);
			this.reconcile();
		} //modelConnected


		[JavaFlags(4)]
		public override void modelDisconnected(Pin pin)
		{
			base.modelDisconnected(pin);
			this.reconcile();
		} //modelDisconnected


		[JavaFlags(4)]
		public override void controllerConnected(Pin pin)
		{
			base.controllerConnected(pin);
			// Only records a status text when the wrapped product is missing; the connection
			// itself still proceeds.
			if (!isWrappedProductInstalled())
			{
				getControllerDataSet().setAt(Product.Model.Controller.status, 0, "wrapped product not installed");
			}

		} //controllerConnected


		[JavaFlags(4)]
		public override void controllerShownChanged()
		{
			base.controllerShownChanged();
			this.reconcile();
		} //controllerShownChanged
	} //ProductWrapperBase
} //lornevia.application.plugin
