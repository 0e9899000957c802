/*
 * Declares a walk over an object history that reports objects, transitions and attributes through
 * events, followed by a finished event.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.Extractor;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	internal interface ITraversal
	{
		event EventHandler<ObjectHistory> ObjectHistoryEvent;

		event EventHandler<Transition> TransitionEvent;

		event EventHandler<Extractor.Attribute> AttributeEvent;

		event EventHandler FinishedEvent;

		void Traverse (ObjectHistory objectHistory);
	}
}
