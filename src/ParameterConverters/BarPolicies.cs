/*
 * Turns an optional bar specification into extractor attributes for the front and back of a sheet
 * part, each carrying a delegate that decides from an object history which face the bar ends up
 * on. The face decisions all go through one face query held for the object's lifetime. Info bars
 * and front color bars defer to PrintedFacesQuery.FaceIfContent, while back color bars keep Back
 * only when the query itself reports Back. Back-side bars reuse the spec's own transformation with
 * a half-turn flip, shifted by the part width, applied on top.
 */
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;
using System.Collections.Generic;
using Attribute = Ixvera.Dorronex.Sheela.Lib.Extractor.Attribute;
using ValueType = Ixvera.Dorronex.Sheela.Lib.Extractor.ValueType;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    public class BarPolicies
    {
        private IQuery<Face> Query { get; set; }
        /// <summary>
        /// When no query is passed, a PrintedFacesQuery over a fresh Traversal is used, so Query is
        /// never null after construction.
        /// </summary>
        public BarPolicies(IQuery<Face> printedFacesQuery = null)
        {
            Query = printedFacesQuery ?? new PrintedFacesQuery(new Traversal());
        }

        /// <summary>
        /// Lazy iterator, so nothing runs until enumerated. A null spec yields an empty sequence,
        /// and a ColorBar or InfoBar spec yields exactly two attributes, front first, then back.
        /// Any other bar type yields none.
        /// </summary>
        public IEnumerable<Attribute> BarSpecToAttributes(BarSpec? barSpec, Size sheetPartSize)
        {
            if (barSpec != null)
            {
                // Built once per call and multiplied in front of the spec's transformation for the
                // back-side attributes only.
                var flip180 = new Transformation(new Translation(sheetPartSize.Width, Length.ZeroPT), Orientation.Flip180);
                switch (barSpec.Value.Type)
                {
                    case BarType.ColorBar:
                        yield return new Attribute
                        {
                            Face = ColorBarFacePolicy(Face.Front),
                            Type = Convert(barSpec.Value.Type),
                            ColorBarName = barSpec.Value.Name,
                            Size = barSpec.Value.Size,
                            Transformation = barSpec.Value.Transformation
                        };
                        yield return new Attribute
                        {
                            Face = ColorBarFacePolicy(Face.Back),
                            Type = Convert(barSpec.Value.Type),
                            ColorBarName = barSpec.Value.Name,
                            Size = barSpec.Value.Size,
                            Transformation = flip180 * barSpec.Value.Transformation
                        };
                        break;
                    case BarType.InfoBar:
                        yield return new Attribute
                        {
                            Face = InfoBarFacePolicy(Face.Front),
                            Type = Convert(barSpec.Value.Type),
                            InfoBarName = barSpec.Value.Name,
                            Size = barSpec.Value.Size,
                            Transformation = barSpec.Value.Transformation
                        };
                        yield return new Attribute
                        {
                            Face = InfoBarFacePolicy(Face.Back),
                            Type = Convert(barSpec.Value.Type),
                            InfoBarName = barSpec.Value.Name,
                            Size = barSpec.Value.Size,
                            Transformation = flip180 * barSpec.Value.Transformation
                        };
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the bar type to the extractor value type; only ColorBar and InfoBar are handled and
        /// anything else throws.
        /// </summary>
        private ValueType Convert(BarType barType)
        {
            switch (barType)
            {
                case BarType.ColorBar:
                    return ValueType.ColorBarPart;
                case BarType.InfoBar:
                    return ValueType.InfoBarPart;

                default:
                    throw new InvalidOperationException("Unknown BarType: " + barType);
            }
        }

        private FaceFromObjectHistory InfoBarFacePolicy(Face face)
        {
            return PrintedFacesQuery.FaceIfContent(face, Query);
        }

        private FaceFromObjectHistory ColorBarFacePolicy(Face face)
        {
            // Front and Both use the shared content-based check, Back uses the stricter rule
            // below, and any other face is returned unchanged whatever the history.
            switch (face)
            {
                case Face.Front:
                case Face.Both:
                    return PrintedFacesQuery.FaceIfContent(face, Query);

                case Face.Back:
                    return oh =>
                    {
                        // The back color bar is kept only when the query's starting face is
                        // exactly Back; Front, Both or anything else gives Unknown.
                        var fromObjectHistory = Query.Start(oh);
                        if (fromObjectHistory == Face.Back)
                        {
                            return Face.Back;
                        }
                        return Face.Unknown;
                    };

                default:
                    return oh => face;
            }
        }
    }
}
