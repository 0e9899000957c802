/*
 * Walks a tree of object histories and transitions to find which faces carry valid content.
 * Traversal raises an event for each object, transition and attribute, depth-first.
 * PrintedFacesQuery tracks the face of the latest transition and ORs it into its result on each
 * valid validity attribute. A query keeps per-run state in fields, so one instance runs one
 * traversal at a time.
 */
using System;
using System.Collections.Generic;

namespace Ixvera.Dorronex.Sheela.Lib.Extractor
{
	/// <summary>
	/// A node of the tree. The constructor creates empty lists, and traversal calls ForEach on
	/// Properties and Transitions, so they must not be null.
	/// </summary>
	public class ObjectHistory
	{
		public int Id { get; set; }
		public List<Attribute> Properties { get; set; }
		public List<Transition> Transitions { get; set; }
		public List<Tuple<string, Values.Transformation>> Transformations { get; set; }
		public string Type { get; set; }
		public Values.Rectangle ClipPath { get; set; }

		public ObjectHistory ()
		{
			Properties = new List<Attribute> ();
			Transitions = new List<Transition> ();
			Transformations = new List<Tuple<string, Values.Transformation>> ();
		}
	}

	internal class PrintedFacesQuery: IFaces.IQuery<Values.Face>
	{
		readonly IFaces.ITraversal _traversal;

		/// <summary>
		/// The current face comes from the latest transition, and the printed face collects faces
		/// with valid content during one run.
		/// </summary>
		Values.Face _currentFace;
		Values.Face _printedFace;

		bool _started;

		public Values.Face CurrentFace { get { return _currentFace; } }

		public static PrintedFacesQuery Create ()
		{
			return new PrintedFacesQuery (new Traversal ());
		}

		/// <summary>
		/// The delegate masks the query result with the requested face. When no query is given, one
		/// new query is shared by every call.
		/// </summary>
		public static FaceFromObjectHistory FaceIfContent(Values.Face face, IFaces.IQuery<Values.Face> query = null)
		{
			var myQuery = query ?? Create ();
			return o => myQuery.Start (o) & face;
		}

		public PrintedFacesQuery (IFaces.ITraversal traversal)
		{
			_traversal = traversal;

			_traversal.AttributeEvent += AttributeEventHandler;
			_traversal.TransitionEvent += TransitionEventHandler;
		}

		public Values.Face Start (ObjectHistory objectHistory)
		{
			if (_started)
			{
				throw new InvalidOperationException ("This query cannot be run concurrently");
			}

			// Attributes of the root object arrive before any transition, so they add no face.
			_currentFace = 0;

			_printedFace = 0;

			_started = true;

			_traversal.Traverse (objectHistory);

			var result = _printedFace;

			_started = false;

			return result;
		}

		public void TransitionEventHandler (object sender, Transition transition)
		{
			if (sender != _traversal)
			{
				throw new InvalidOperationException ();
			}

			// A null ApplyOnFace counts as Both, and the face is not restored when a transition's
			// subtree ends.
			_currentFace = transition.ApplyOnFace ?? Values.Face.Both;
		}

		public void AttributeEventHandler (object sender, Attribute attribute)
		{
			if (sender != _traversal)
			{
				throw new InvalidOperationException ();
			}

			// Example: after a transition with ApplyOnFace null, one validity attribute with a
			// valid size makes the result Both.
			if ((attribute.Type == ValueType.Validity) &&
			    (attribute.Size != null) &&
			    (attribute.Size.IsValid))
			{
				_printedFace |= _currentFace;
			}
		}
	}

	public class Traversal : IFaces.ITraversal
	{
		public event EventHandler<ObjectHistory> ObjectHistoryEvent;

		public event EventHandler<Transition> TransitionEvent;

		public event EventHandler<Attribute> AttributeEvent;

		public event EventHandler FinishedEvent;

		public void Traverse (ObjectHistory objectHistory)
		{
			DoTraverse (objectHistory);

			// Raised once, after the whole tree has been walked.
			OnFinished ();
		}

		/// <summary>
		/// Raises events depth-first. An object's own properties come before its transitions, and a
		/// transition's parameters come before its children, so they arrive while the transition's
		/// own face is current.
		/// </summary>
		void DoTraverse (ObjectHistory objectHistory)
		{
			OnObjectHistory (objectHistory);

			objectHistory.Properties.ForEach (OnAttribute);

			objectHistory.Transitions.ForEach (DoTraverse);
		}

		/// <summary>
		/// Mutual recursion with the object overload walks the tree to any depth.
		/// </summary>
		void DoTraverse (Transition transition)
		{
			OnTransition (transition);

			transition.Parameters.ForEach (OnAttribute);

			transition.Children.ForEach (DoTraverse);
		}

		void OnObjectHistory (ObjectHistory objectHistory)
		{
			ObjectHistoryEvent?.Invoke (this, objectHistory);
		}

		void OnTransition (Transition transition)
		{
			TransitionEvent?.Invoke (this, transition);
		}

		void OnAttribute (Attribute attribute)
		{
			AttributeEvent?.Invoke (this, attribute);
		}

		void OnFinished ()
		{
			FinishedEvent?.Invoke (this, EventArgs.Empty);
		}
	}

	public class Transition
	{
		public string Action { get; set; }
		public Values.Face? ApplyOnFace { get; set; }
		public List<ObjectHistory> Children { get; set; }
		public List<Attribute> Parameters { get; set; }
		public List<Tuple<string, Values.Transformation>> Transformations { get; set; }
		public Values.Rectangle Clip { get; set; }

		public Transition ()
		{
			Children = new List<ObjectHistory> ();

			Parameters = new List<Attribute> ();

			Transformations = new List<Tuple<string, Values.Transformation>> ();
		}
	}
}
