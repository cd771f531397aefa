/*
 * A Plan subclass that adds only a public constructor taking no arguments.
 */
using System;
using com.ms.vjsharp.lang;
using java.awt.geom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using Math = java.lang.Math;


namespace lornevia.application.imaging.interactors
{
	public class PlanParallel:Plan
	{
		public PlanParallel()
		{
		}
	}
}
