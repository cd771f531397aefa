/*
 * Answers main-menu requests from the DataSet given at construction rather than from the base
 * service's model. The query methods getItems, setItemProperty and getItemProperty each find their
 * target with getItem, a select on the item's config name. The two property methods also map the
 * property name to a model tag through getPropertyTag. beginUpdate and endUpdate bracket batches
 * of changes on that same model, and most of the other overrides only log an error.
 */
using System;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.data.model;
using lornevia.application.core.interfaces;
using lornevia.c4.services;
using MainMenu = lornevia.application.ui.mainmenu.MainMenu;

namespace lornevia.application.mirror
{
/////////////////////////////////////////////////////////////////////////
// This is the MirrorMainMenuService which retrieves its content and
// updates from the main menu DataSet that is provided on construction.
/////////////////////////////////////////////////////////////////////////

public class MirrorMainMenuService : GenericMenuService
{
    private lornevia.application.core.interfaces.Logger logger = null;

    /// <summary>
    /// May be null, in which case getItem returns null, so getItems yields an empty array,
    /// getItemProperty yields null and setItemProperty only logs.
    /// </summary>
    private DataSet menuModel = null;

    /// <summary>
    /// The logger is used by every logging stub and by setItemProperty's error path, so those calls
    /// need it to be non-null.
    /// </summary>
    public MirrorMainMenuService(DataSet menuModel, lornevia.application.core.interfaces.Logger logger)
    {
        this.menuModel = menuModel;
        this.logger = logger;
    }

    /// <summary>
    /// Hides the base getModel so this service always reads the DataSet passed to its constructor.
    /// </summary>
    private new DataSet getModel()
	{
		return menuModel;
	}

    /// <summary>
    /// A missing model makes begin and end update no-ops, so callers need no null check.
    /// </summary>
    public override void beginUpdate()
    {
		DataSet model = getModel();

		if (model != null) 
        {
			model.beginUpdate();
		}
    }

    /// <summary>
    /// Pairs with beginUpdate on the same model object and uses the same null guard.
    /// </summary>
    public override void endUpdate()
    {
		DataSet model = getModel();

		if (model != null) 
        {
			model.endUpdate();
		}
    }

    /// <summary>
    /// Every remaining operation only logs an error and returns a completed result with a null
    /// value, so callers receive null rather than an exception.
    /// </summary>
    public override AsyncResult addItem(String item)
    {
        logger.error("MirrorMainMenuService: addItem(String item) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult removeItem(String item)
    {
        logger.error("MirrorMainMenuService: removeItem(String item) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult addListener(MainMenuService.Listener listener)
    {
        logger.error("MirrorMainMenuService: addListener(MainMenuService.Listener listener) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult removeListener(MainMenuService.Listener listener)
    {
        logger.error("MirrorMainMenuService: removeListener(MainMenuService.Listener listener) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult getName()
    {
        logger.error("MirrorMainMenuService: getName() not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult setHost(lornevia.c4.Host host)
    {
        logger.error("MirrorMainMenuService: setHost(Host host) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult getHost()
    {
        logger.error("MirrorMainMenuService: getHost() not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult setContext(lornevia.c4.Context context)
    {
        logger.error("MirrorMainMenuService: setContext(Context context)not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult getContext()
    {
        logger.error("MirrorMainMenuService: Context getContext() not implemented.");
        return new CompletedResult(this, null);
    }

    /// <summary>
    /// These two void overloads only log; they return nothing and leave the model unchanged.
    /// </summary>
    public override void removeChildren(String parent)
    {
        logger.error("MirrorMainMenuService: removeChildren(String parent) not implemented.");
    }

    public override void addItem(String parent, String itemName)
    {
        logger.error("MirrorMainMenuService: addItem(String parent, String itemName) not implemented.");
    }

    /// <summary>
    /// The names of the items directly under the named item of the menu model.
    /// </summary>
    public override AsyncResult getItems(String parent)
    {
        String[] names = new String[0];
        DataSet parentItem = getItem(parent);
        // With no matching parent or no child items, the empty array created above is returned,
        // never null.
        if (parentItem != null && parentItem.contains(MainMenu.Model.item))
        {
            // Example: a parent with three child items yields three names, and a child without a
            // name contributes an empty string at its position.
            names = new String[parentItem.sizeOf(MainMenu.Model.item)];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = parentItem.getDataSetAt(MainMenu.Model.item, i).getStringAt(MainMenu.Model.Item.name, 0, "");
            }
        }
        return new CompletedResult(this, names);
    }

    /// <summary>
    /// Sets a property ("visible", "checked", "text" or "index") of the named item in the menu
    /// model; booleans come as "true" or "false".
    /// </summary>
    public override AsyncResult setItemProperty(String item, String property, String value)
    {
        DataSet menuItem = getItem(item);
        int tag = getPropertyTag(property);
        if (menuItem == null || tag == 0)
        {
            // An unknown property or missing item is only logged, and the completed null result
            // afterwards looks the same as on success.
            logger.error("MirrorMainMenuService: no property [" + property + "] of item [" + item + "].");
        }
        else if (tag == MainMenu.Model.visible || tag == MainMenu.Model.Item.@checked)
        {
            // Only the exact, case-sensitive string "true" stores 1; "True", "yes" or null all
            // store 0.
            menuItem.setAt(tag, 0, "true".Equals(value) ? 1 : 0);
        }
        else if (tag == MainMenu.Model.Item.index)
        {
            // Example: "2" stores the integer 2; a non-numeric value makes parseInt throw out of
            // this method.
            menuItem.setAt(tag, 0, java.lang.Integer.parseInt(value));
        }
        else
        {
            // Only the text property reaches this branch, and it is stored as the given string.
            menuItem.setAt(tag, 0, value);
        }
        return new CompletedResult(this, null);
    }

    public override AsyncResult getItemProperty(String item, String property)
    {
        DataSet menuItem = getItem(item);
        int tag = getPropertyTag(property);
        String value = null;
        // An item that lacks the property yields null rather than a default value.
        if (menuItem != null && tag != 0 && menuItem.contains(tag))
        {
            value = menuItem.getStringAt(tag, 0, null);
            if (tag == MainMenu.Model.visible || tag == MainMenu.Model.Item.@checked)
            {
                // Booleans are stored as ints, so the string read above is replaced with "true"
                // for 1 and "false" for any other value, matching what setItemProperty writes.
                value = (menuItem.getIntAt(tag, 0, 0) == 1) ? "true" : "false";
            }
        }
        return new CompletedResult(this, value);
    }

    private DataSet getItem(String name)
    {
        DataSet model = getModel();
        if (model == null || name == null)
        {
            return null;
        }
        // Example: the name File selects .//mainmenu:Item[config:name='File']; when several items
        // share a name, only the first match is used.
        DataEntity[] items = model.select(".//mainmenu:Item[config:name='" + name + "']");
        return (items.Length > 0) ? (DataSet) items[0] : null;
    }

    /// <summary>
    /// The string comparisons are case-sensitive, and an unknown or null property returns 0, which
    /// both property methods treat as no such property.
    /// </summary>
    private static int getPropertyTag(String property)
    {
        if ("visible".Equals(property))
            return MainMenu.Model.visible;
        if ("checked".Equals(property))
            return MainMenu.Model.Item.@checked;
        if ("text".Equals(property))
            return MainMenu.Model.Item.text;
        if ("index".Equals(property))
            return MainMenu.Model.Item.index;
        return 0;
    }
}
}
