namespace lornevia.imaging.protocol
{
	sealed public partial class Linker
	{
		static Linker()
		{
			// The link is described like an attachment of the protocol: source and target
			// component names, the target's port and an optional pin.
			_source = PresentationEngine.Model.Attachment.source;
			_target = PresentationEngine.Model.Attachment.target;
			_port = PresentationEngine.Model.Attachment.port;
			_pin = PresentationEngine.Model.Attachment.pin;
		}

		public partial class LinkRefresher
		{
			/// <summary>
			/// Drops the previous link, then connects the attached actor named as source on the
			/// port of the attached portal named as target, as the model describes it.
			/// </summary>
			public virtual void run()
			{
				Linker linker = this.enclosing_instance;
				if (linker.link != null)
				{
					linker.link.port().disconnect(linker.link.wire());
					linker.link = null;
				}
				lornevia.data.model.DataSet model = linker.getModel();
				if (model == null)
					return;
				System.String source = model.getStringAt(_source, 0, null);
				System.String target = model.getStringAt(_target, 0, null);
				System.String port = model.getStringAt(_port, 0, null);
				System.String pin = model.getStringAt(_pin, 0, null);
				System.Object from = null;
				lornevia.core.Portal to = null;
				for (java.util.Iterator it = linker.pins.iterator(); it.hasNext(); )
				{
					System.Object actor = ((lornevia.core.Pin) it.next()).port().actor;
					lornevia.data.model.DataSet actorModel = (actor is lornevia.core.Actor) ? ((lornevia.core.Actor) actor).getModel() : null;
					System.String name = (actorModel == null) ? null : actorModel.getStringAt(PresentationEngine.Model.Component.name, 0, null);
					if (name == null)
						continue;
					if (name.Equals(source))
						from = actor;
					if (name.Equals(target) && actor is lornevia.core.Portal)
						to = (lornevia.core.Portal) actor;
				}
				if (from == null || to == null || port == null)
					return;
				lornevia.core.Port p = to.port(port);
				if (p == null || p.containsWire(from))
					return;
				if (pin == null)
				{
					p.connect(from);
					linker.link = (lornevia.core.Pin) p.pins().get(p.count() - 1);
				}
				else
				{
					p.connect(pin, from);
					linker.link = p.pin(pin);
				}
			}
		}
	}
}
