/*
 * Chooses between two interactors competing for an event by the priority of the mode each is
 * currently in, and clears the current mode of the one not chosen. If either candidate is null the
 * other wins outright, and if either is not a KernelInteractor the original candidate is kept
 * without touching any mode.
 */
namespace lornevia.application.mirror.imaging.interactors
{

	using System;
	using lornevia.application.imaging.interactors;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using lornevia.imaging.viewer.events;
	
	/// <summary>
	/// Interaction scheme for any zoom, pan, rotate and inversion of Mirror Imaging
	/// HARD coded for now
	/// </summary>
	public class MirrorInteractionScheme : InteractionScheme
	{
        public override Interactor arbitrate(Event e, Interactor originalCandidate, Interactor newCandidate)
        {
            if (originalCandidate == null)
                return newCandidate;
            if (newCandidate == null)
                return originalCandidate;
            if (!(originalCandidate is KernelInteractor) || !(newCandidate is KernelInteractor))
                return originalCandidate;
            int originalPriority = getPriority(originalCandidate);
            int newPriority = getPriority(newCandidate);
            
            Interactor candidateInteractor;
            Interactor otherCandidate;
            // Only a strictly higher original priority keeps the original; on a tie the new
            // candidate wins.
            if (originalPriority > newPriority)
            {
                candidateInteractor = originalCandidate;
                otherCandidate = newCandidate;
            }
            else
            {
                candidateInteractor = newCandidate;
                otherCandidate = originalCandidate;
            }
            // The losing interactor's current mode is set to an empty string, provided its model
            // holds an interactor:Model node.
            DataEntity[] interlockingNode = (((KernelInteractor) otherCandidate).getModel()).select(".//interactor:Model");
            if (interlockingNode != null && interlockingNode.Length>0)
                ((DataSet) interlockingNode[0]).setAt(KernelInteractor.Model.InteractorModel.currentMode, 0, "");
            return candidateInteractor;
        }

        /// <summary>
        /// Finds the mode whose name matches the current mode case-insensitively and returns its
        /// priority, e.g. current mode "rotate" matching a mode with priority 5 gives 5; a missing
        /// interactor model, current mode, match or priority gives 0.
        /// </summary>
        private int getPriority(Interactor interactor)
        {
            DataSet interactorModel = ((Actor) interactor).getModel().getDataSetAt(KernelInteractor.Model.interactorModel, 0, null);
            if (interactorModel != null)
            {
                // Get action candidate at cursor
                String actionType = interactorModel.getStringAt(KernelInteractor.Model.InteractorModel.currentMode, 0, null);
                if (actionType == null)
                    return 0;
                for (int i = 0; i < interactorModel.sizeOf(KernelInteractor.Model.InteractorModel.mode); i++)
                {
                    DataSet mapping = interactorModel.getDataSetAt(KernelInteractor.Model.InteractorModel.mode, i);
                    String interactName = mapping.getStringAt(KernelInteractor.Model.Mode.name, 0, "");
                    if (string.Equals(actionType, interactName, StringComparison.OrdinalIgnoreCase))
                        return mapping.getIntAt(KernelInteractor.Model.Mode.priority, 0, 0);
                }
            }
            return 0;
        }
    }
 }
