/*
 * Models a placed part of a sheet that keeps both its current combined transformation and the list
 * of every transformation applied so far. Apply composes a new step into the stored
 * transformation, appends that step to the history and returns a new part. The With methods
 * replace one field while keeping the transformation and the history.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System.Collections.Generic;

namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    internal class SheetPart
    {
        /// <summary>
        /// Owned by this instance alone; TransformationSteps returns a read-only view, so callers
        /// cannot change the history.
        /// </summary>
        private List<Transformation> _transformationSteps;

        public SheetSettings SheetSettings { get; }

        public SheetPartId Id { get; }

        public Sheet Sheet { get; }

        public IList<Transformation> TransformationSteps => _transformationSteps.AsReadOnly();

        public Transformation Transformation { get; }

        public Orientation Orientation => Transformation.Orient;

        public Translation Translation => Transformation.Trans;

        public Size Size { get; }

        /// <summary>
        /// Starts the history as Identity followed by the given transformation, so a newly built
        /// part has two steps.
        /// </summary>
        public SheetPart(
            SheetSettings sheetSettings,
            SheetPartId id,
            Sheet sheet,
            Transformation transformation,
            Size size)
            : this(sheetSettings, id, sheet, transformation, new List<Transformation> { Transformation.Identity, transformation }, size)
        { }

        public SheetPart(
            SheetSettings sheetSettings,
            SheetPartId id,
            Sheet sheet,
            Orientation orientation,
            Translation translation,
            Size size)
            : this(sheetSettings, id, sheet, new Transformation(translation, orientation), size)
        { }

        private SheetPart(
            SheetSettings sheetSettings,
            SheetPartId id,
            Sheet sheet,
            Transformation transformation,
            IList<Transformation> transformationSteps,
            Size size)
        {
            SheetSettings = sheetSettings;
            Id = id;
            Sheet = sheet;
            Transformation = transformation;
            // Copies the supplied steps, so this part's history never shares a list with the
            // caller or with the part it was derived from.
            _transformationSteps = new List<Transformation>(transformationSteps);
            Size = size;
        }

        public SheetPart With(SheetPartId id) => new SheetPart(SheetSettings, id, Sheet, Transformation, TransformationSteps, Size);

        public SheetPart With(Size size) => new SheetPart(SheetSettings, Id, Sheet, Transformation, TransformationSteps, size);

        public SheetPart With(SheetSettings sheetSettings) => new SheetPart(sheetSettings, Id, Sheet, Transformation, TransformationSteps, Size);

        public SheetPart Apply(Translation translation, Orientation orientation) => Apply(new Transformation(translation, orientation));

        public SheetPart Apply(Transformation transformation)
        {
            // Transformation is stored rather than recomputed from the steps: the new value is the
            // current Transformation multiplied by the added step, in that order, while the
            // history gets the same step appended.
            var steps = new List<Transformation>(TransformationSteps);
            steps.Add(transformation);
            return new SheetPart(SheetSettings, Id, Sheet, Transformation * transformation, steps, Size);
        }

        public override string ToString() => $"SheetPart<{Id}, {Sheet.Id}, {Size}, {Transformation}>";
    }
}
