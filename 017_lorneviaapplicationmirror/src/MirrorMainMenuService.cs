using System;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.data.model;
using lornevia.application.core.interfaces;
using lornevia.c4.services;

namespace lornevia.application.mirror
{
/////////////////////////////////////////////////////////////////////////
// This is the MirrorMainMenuService which retrieves its content and
// updates from the main menu DataSet that is provided on construction.
/////////////////////////////////////////////////////////////////////////

public class MirrorMainMenuService : GenericMenuService
{
    private Logger logger = null;

    private DataSet menuModel = null;

    public MirrorMainMenuService(DataSet menuModel, Logger logger)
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

    public override AsyncResult setHost(Host host)
    {
        logger.error("MirrorMainMenuService: setHost(Host host) not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult getHost()
    {
        logger.error("MirrorMainMenuService: getHost() not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult setContext(Context context)
    {
        logger.error("MirrorMainMenuService: setContext(Context context)not implemented.");
        return new CompletedResult(this, null);
    }

    public override AsyncResult getContext()
    {
        logger.error("MirrorMainMenuService: Context getContext() not implemented.");
        return new CompletedResult(this, null);
    }
}
}
