using System;
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
    /// <summary>
    /// This class provides a context for the PlaceFunctionDelegate.
    /// </summary>
    internal class PlacementContext
    {
        /// <summary>
        /// The PlaceFunctionDelegate assigns renderables to Canvas.
        /// </summary>
        internal Canvas Canvas { get; set; }
        /// <summary>
        /// The PlaceFunctionDelegate assigns Transformations to the PlacementTransformations of the context, which is initially empty.
        /// During placement, the lines in the List PlacementTransformations define possible further Transformations, that define the coordinate
        /// system when placing renderables on the Canvas. Thas way, the origin of the Canvas can be shifted. Because shifting is a recursive operation,
        /// this list works as a LIFO queue.
        /// As the coordinate system does not have a reference to a Canvas, the Placement algorithm must know which Canvas a PlaceFunctionDelegate is associated with.
        /// </summary>
        internal List<Tuple<string, Transformation>> PlacementTransformations { get; set; }
        /// <summary>
        /// The PlacementTransformation is the combination of the Transformations assigned to PlacementTransformations.
        /// </summary>
        internal Transformation PlacementTransformation => Transformation.CombineSteps(PlacementTransformations);

        /// <summary>
        /// Keeps the caller's list rather than a copy, so transformations added through the context
        /// also appear in that list.
        /// </summary>
        public PlacementContext(Canvas canvas, List<Tuple<string, Transformation>> placementTransformations)
        {
            Canvas = canvas;
            PlacementTransformations = placementTransformations;
        }
    }

    /// <summary>
    /// Immutable. Each With method returns a new instance and copies every field it does not
    /// replace.
    /// </summary>
    internal class Placement
    {
        public PdlPageSettings PageSettings { get; }
        public PlaceFunctionDelegate Place { get; }
        public bool IsEmpty { get; }
        public bool ForceToLastLeaf { get; }
        public MediaDescription CoverMedia { get; }
        public MediaOrigin? CoverMediaOrigin { get; }

        /// <summary>
        /// Places nothing. WithEmptyPlaceFunction pairs it with IsEmpty set to true.
        /// </summary>
        public static PlaceFunctionDelegate EmptyPlaceFunction = context => { };
        /// <summary>
        /// Has null page settings and cover media, ForceToLastLeaf false and IsEmpty true. Code
        /// reading PageSettings from Empty gets null.
        /// </summary>
        public static Placement Empty = new Placement(null, EmptyPlaceFunction, false, true, null, null);

        /// <summary>
        /// forceToLastLeaf comes before isEmpty, and both are bools, so swapping them still
        /// compiles.
        /// </summary>
        private Placement(PdlPageSettings pageSettings, PlaceFunctionDelegate place, bool forceToLastLeaf, bool isEmpty, MediaDescription coverMedia, MediaOrigin? coverMediaOrigin)
        {
            PageSettings = pageSettings;
            Place = place;
            ForceToLastLeaf = forceToLastLeaf;
            IsEmpty = isEmpty;
            CoverMedia = coverMedia;
            CoverMediaOrigin = coverMediaOrigin;
        }

        /// <summary>
        /// Nothing checks that isEmpty matches the function, so callers must keep the two
        /// consistent.
        /// </summary>
        public Placement With(PlaceFunctionDelegate place, bool isEmpty)
        {
            return new Placement(PageSettings, place, ForceToLastLeaf, isEmpty, CoverMedia, CoverMediaOrigin);
        }

        public Placement With(PdlPageSettings pageSettings)
        {
            return new Placement(pageSettings, Place, ForceToLastLeaf, IsEmpty, CoverMedia, CoverMediaOrigin);
        }

        public Placement With(bool forceToLastLeaf)
        {
            return new Placement(PageSettings, Place, forceToLastLeaf, IsEmpty, CoverMedia, CoverMediaOrigin);
        }

        public Placement WithEmptyPlaceFunction()
        {
            return With(EmptyPlaceFunction, true);
        }

        /// <summary>
        /// Replaces both cover fields together, so passing null for either one clears it.
        /// </summary>
        public Placement WithCoverMedia(MediaDescription coverMedia, MediaOrigin? coverMediaOrigin)
        {
            return new Placement(PageSettings, Place, ForceToLastLeaf, IsEmpty, coverMedia, coverMediaOrigin);
        }
    }
}
