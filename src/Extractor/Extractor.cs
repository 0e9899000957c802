/*
 * Builds a tree of object histories that records, step by step, what a simulated production run
 * does to each sheet part, as the simulator reports each action through the IActionLog methods.
 * Each call looks up the history of the incoming sheet part in objectHistories, appends a
 * Transition named after the actor, and may hang new child histories or marker attributes under
 * it. Order matters: ToPick creates the root entry that later steps read, ToFold and ToCut create
 * the entries for their output parts, and ToProject creates the entry that ToPlace reads. The
 * Draw* helpers turn fold lines, staples, trim lines and punch lines into marker attributes.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvera.Dorronex.Sheela.Lib.Extractor
{
    internal class Extractor : IActionLog
    {
        /// <summary>
        /// Optional converter from a bar spec and sheet size to attributes; when it is null,
        /// ToPrint adds no colour-bar or info-bar attributes.
        /// </summary>
        internal BarSpecToAttributesConverter BarSpecToAttributes { get; set; }

        /// <summary>
        /// Running leaf counter, starting at 0 for each Extractor and raised by one per
        /// ToReallyLeaf call, so leaves are numbered 0, 1, 2 in the order they are reported.
        /// </summary>
        private int LeafId;

        /// <summary>
        /// Histories keyed by object. Most methods key by SheetPart.Id, but ToProject keys its
        /// Projection history by the SheetPart object itself, and ToPlace looks it up by that same
        /// object. Dictionary.Add throws on a duplicate key, so ToPick, ToProject and ToFold must
        /// see each key only once; ToCut overwrites instead.
        /// </summary>
        private readonly IDictionary<object, ObjectHistory> objectHistories = new Dictionary<object, ObjectHistory>();

        private readonly ILogger log = Logging.Logger.Instance;

        public Extractor()
        {
            log.Trace2("");
        }

        /// <summary>
        /// Starts from the identity, applies the translation and then the orientation, which is the
        /// order ToOrientate relies on when it rebuilds a transformation from its parts.
        /// </summary>
        private static Values.Transformation CreateTransformation(Values.Orientation orientation, Values.Translation translation)
        {
            return Values.Transformation.Identity
                .Translate(translation)
                .Orientation(orientation);
        }

        /// <summary>
        /// Every transition starts with just the actor name and the face it applies to; callers
        /// fill Parameters, Transformations and Children afterwards.
        /// </summary>
        private static Transition CreateTransition(
            string action,
            Values.Face face
        )
        {
            return new Transition
            {
                Action = action,
                ApplyOnFace = face
            };
        }

        /// <summary>
        /// Root of a sheet's history: the picked output part gets a new "Sheet" history whose first
        /// transition is the pick itself, keyed by the part's Id so every later step can find it.
        /// </summary>
        public void ToPick(Simulator.Actions.PickActorData data)
        {
            log.Trace2("");

            ObjectHistory oh = new ObjectHistory
            {
                Type = "Sheet"
            };

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);
            oh.Transitions.Add(t);
            // Add throws if a history already exists for this Id, so each sheet part can be picked
            // only once per Extractor.
            objectHistories.Add(data.OutSheetPart.Id, oh);
        }

        public void ToPrint(Simulator.Actions.PrintActorData data)
        {
            log.Trace2("");

            Objects.SheetPart sheetPart = data.InSheetPart;
            Objects.Imposition imposition = sheetPart.Sheet.Imposition;
            Simulator.Actions.PrintActorSheetPartParameters printActorSheetPartParameters = data.PrintActorSheetPartParameters;

            ObjectHistory oh;
            // An entry must already exist for this Id, normally from ToPick; otherwise oh stays
            // null and the later Transitions.Add fails.
            objectHistories.TryGetValue(sheetPart.Id, out oh);
            // The imposition keeps a reference to the same history object, so transitions added
            // later by other steps are visible through it too.
            imposition.ObjectHistory = oh;

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            // Printable area inside the non-printable margins. Example: a 500 x 700 part with left
            // 10, bottom 20, right 15 and top 25 gives the rectangle (10, 20) to (485, 675).
            Values.Rectangle clipPath = new Values.Rectangle(
               new Values.Point(
                   printActorSheetPartParameters.NonPrintableLeft,
                   printActorSheetPartParameters.NonPrintableBottom
               ),
               new Values.Point(
                   sheetPart.Size.Width - printActorSheetPartParameters.NonPrintableRight,
                   sheetPart.Size.Height - printActorSheetPartParameters.NonPrintableTop
               )
            );

            if (BarSpecToAttributes != null)
            {
                // Colour-bar attributes go in before info-bar attributes, so consumers reading
                // Parameters see them in that order.
                t.Parameters.AddRange(
                    BarSpecToAttributes(printActorSheetPartParameters.ColorBarSpec, sheetPart.Size)
                );

                t.Parameters.AddRange(
                    BarSpecToAttributes(printActorSheetPartParameters.InfoBarSpec, sheetPart.Size)
                );
            }

            oh.Transitions.Add(t);
            imposition.ClipPath = clipPath;
        }

        /// <summary>
        /// Creates a "Projection" history and links it as a child of a new transition on the sheet
        /// part's own history. The projection is stored under the SheetPart object, not its Id,
        /// which is the key ToPlace uses to attach content to it.
        /// </summary>
        public void ToProject(Simulator.Actions.ToProjectData data)
        {
            log.Trace2("");
            ObjectHistory projectionObjectHistory = new ObjectHistory
            {
                Type = "Projection"
            };

            objectHistories.Add(data.SheetPart, projectionObjectHistory);

            // The indexer throws KeyNotFoundException if ToPick has not yet created the entry for
            // this Id.
            ObjectHistory sheetPartObjectHistory = objectHistories[data.SheetPart.Id];

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);
            sheetPartObjectHistory.Transitions.Add(t);
            t.Children.Add(projectionObjectHistory);
        }

        /// <summary>
        /// One transition carries up to two page-number attributes, front first and back second; a
        /// side whose instruction is null adds nothing.
        /// </summary>
        public void ToNumber(Simulator.Actions.ToNumberData data)
        {
            log.Trace2("");

            ObjectHistory oh;
            objectHistories.TryGetValue(data.SheetPart.Id, out oh);

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            oh.Transitions.Add(t);

            AddPageNumberAttribute(t, data.SheetPart, data.ReferenceSheetPartSize, data.PageNumberFront, data.FrontPageNumberTransformation);
            AddPageNumberAttribute(t, data.SheetPart, data.ReferenceSheetPartSize, data.PageNumberBack, data.BackPageNumberTransformation);
        }

        /// <summary>
        /// The sheet face is computed once, here, and captured by the lambda, so the
        /// FaceFromObjectHistory ignores the history it is given and always answers with that face.
        /// </summary>
        private void AddPageNumberAttribute(Transition transition, Objects.SheetPart sheetPart, Values.Size referenceSheetPartSize, Values.PageNumberInstruction? pageNumber, Values.Transformation leafFaceTransformation)
        {
            if (pageNumber.HasValue)
            {
                Values.Face sheetFace = CalculateSheetFaceThatShowsLeafFace(sheetPart, leafFaceTransformation);

                var pageNumberAttribute = new Attribute
                {
                    Type = ValueType.PageNumber,
                    Size = referenceSheetPartSize,
                    PageNumber = pageNumber,
                    Face = new FaceFromObjectHistory(_ => sheetFace),
                    Transformation = leafFaceTransformation
                };

                transition.Parameters.Add(pageNumberAttribute);
            }
        }

        /// <summary>
        /// Works like an exclusive-or of the two flips: a flipped leaf face starts on Back, and a
        /// flipped sheet part swaps it again. Example: leaf flipped and part flipped gives Back and
        /// then Front; only one of them flipped gives Back.
        /// </summary>
        private static Values.Face CalculateSheetFaceThatShowsLeafFace(Objects.SheetPart sheetPart, Values.Transformation leafFaceTransformation)
        {
            var sheetFace = leafFaceTransformation.IsFlipped ? Values.Face.Back : Values.Face.Front;
            if (sheetPart.Transformation.IsFlipped)
            {
                return Values.FaceFunctions.Other(sheetFace);
            }
            return sheetFace;
        }

        /// <summary>
        /// Inserts an extra transition on the sheet part's history whose only child is a new
        /// "ReallyLeaf" history; that child holds the actor's transition with the leaf attribute.
        /// The ReallyLeaf history is not stored in objectHistories, so no later call can look it
        /// up.
        /// </summary>
        public void ToReallyLeaf(Simulator.Actions.ReallyLeafActorData data)
        {
            log.Trace2("");

            ObjectHistory leafList = new ObjectHistory
            {
                Type = "ReallyLeaf"
            };

            ObjectHistory oh = objectHistories[data.InSheetPart.Id];

            log.Trace2($"{data.InSheetPart.Id}:{oh.Type} {data.InSheetPart.Size}{data.InSheetPart.Transformation}");

            Transition tt = CreateTransition("ToLeaf_HuhWhatisThis", Values.Face.Both);
            oh.Transitions.Add(tt);
            tt.Children.Add(leafList);

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            // Records the part's size and transformation as they are at this moment, together with
            // the current LeafId and the two edges.
            t.Parameters.Add(new Attribute
            {
                Size = data.InSheetPart.Size,
                Transformation = data.InSheetPart.Transformation,
                LeafId = LeafId,

                LeafEdge = data.LeafEdge,
                BindingEdge = data.BindingEdge
            });

            leafList.Transitions.Add(t);
            // Raised only after the attribute has copied the current value, so the first leaf gets
            // 0.
            LeafId++;
        }

        /// <summary>
        /// Hangs one "Content" history under a new transition on the Projection history that
        /// ToProject stored under this SheetPart object. The transition's face is the sheet face
        /// that shows the leaf face, so content lands on Front or Back rather than Both.
        /// </summary>
        public void ToPlace(Simulator.Imposers.PlaceActorData data)
        {
            log.Trace2($"PdlPageId = {data.PdlPageId}, Insert = {data.Content == null}, SheetPart = {data.SheetPart.Id}, Sheet = {data.SheetPart.Sheet.Id}");

            Objects.Content content = data.Content;
            Objects.SheetPart sheetPart = data.SheetPart;

            Values.Transformation sheetPartToSheetPartFace = data.SheetPartToSheetPartFace;
            List<Tuple<string, Values.Transformation>> sheetPartFaceToContentSteps = data.SheetPartFaceToContentSteps;

            log.Trace2("Transformation steps:");

            ObjectHistory sheetOh;
            // Keyed by the SheetPart object, not by Id; if ToProject has not run for this part,
            // sheetOh stays null.
            objectHistories.TryGetValue(sheetPart, out sheetOh);

            var visibleFace = CalculateSheetFaceThatShowsLeafFace(sheetPart, sheetPartToSheetPartFace);

            Transition t = CreateTransition(data.ActorName, visibleFace);

            ObjectHistory contentObjectHistory = new ObjectHistory { Type = "Content" };
            // A null Content is a placement without content (logged as Insert), and it gets a -1
            // by -1 size to mark the missing content.
            var missingContentSize = new Values.Size(new Values.Length(-1, Values.LengthUnit.mlk), new Values.Length(-1, Values.LengthUnit.mlk));
            Attribute contentAttribute = new Attribute
            {
                Type = ValueType.Content,
                Size = content?.ContentSize ?? missingContentSize,
                PdlPageId = data.PdlPageId,
            };
            contentObjectHistory.ClipPath = data.ClipPath;
            contentObjectHistory.Properties.Add(contentAttribute);

            // Order matters: the leaf-to-face step comes first and the face-to-content steps
            // follow in their given order, so the chain is read from the sheet part face out to
            // the content.
            contentObjectHistory.Transformations.Add(Tuple.Create("leafToFace", sheetPartToSheetPartFace));
            contentObjectHistory.Transformations.AddRange(sheetPartFaceToContentSteps);

            t.Children.Add(contentObjectHistory);

            sheetOh.Transitions.Add(t);
        }

        /// <summary>
        /// Expects at least two output parts and uses only the first two. Each becomes a
        /// "SheetPart" child of one transition on the input's history, clipped to its own size and
        /// carrying only its last transformation step, that is the one this fold added.
        /// </summary>
        public void ToFold(Simulator.Actions.FoldActorData data)
        {
            log.Trace2("");

            Objects.SheetPart inSheetPart = data.InSheetPart;
            Objects.SheetPart outSheetPart0 = data.OutSheetParts[0];
            Objects.SheetPart outSheetPart1 = data.OutSheetParts[1];

            var inSheetPartOh = objectHistories[inSheetPart.Id];

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            ObjectHistory sheetPartObjectHistory0 = new ObjectHistory
            {
                Type = "SheetPart"
            };

            var sheetPartClipping0 = new Values.Rectangle(outSheetPart0.Size.AsRectangle());
            sheetPartObjectHistory0.ClipPath = sheetPartClipping0;
            sheetPartObjectHistory0.Transformations.Add(Tuple.Create(
                data.ActorName,
                outSheetPart0.TransformationSteps.Last()
            ));

            t.Children.Add(sheetPartObjectHistory0);
            // New entries use Add, so an output Id already in the map throws ArgumentException.
            objectHistories.Add(outSheetPart0.Id, sheetPartObjectHistory0);

            ObjectHistory sheetPartObjectHistory1 = new ObjectHistory
            {
                Type = "SheetPart"
            };

            var sheetPartClipping1 = new Values.Rectangle(outSheetPart1.Size.AsRectangle());
            sheetPartObjectHistory1.ClipPath = sheetPartClipping1;
            sheetPartObjectHistory1.Transformations.Add(Tuple.Create(
                data.ActorName,
                outSheetPart1.TransformationSteps.Last()
            ));

            t.Children.Add(sheetPartObjectHistory1);
            objectHistories.Add(outSheetPart1.Id, sheetPartObjectHistory1);
            // The transition is attached only after both children are built, so if the second
            // output fails the input history is left unchanged.
            inSheetPartOh.Transitions.Add(t);
        }

        public void ToSheetFold(Actions.SheetFoldActorData data)
        {
            log.Trace2($"{data.SheetFoldActorSheetPartParameters.FoldSpec}, {data.InSheetPart.Id}");
            // With no fold lines, no transition is recorded at all rather than an empty one.
            if (data.SheetFoldActorSheetPartParameters.FoldLines.Length > 0)
            {
                Objects.SheetPart sheetPart = data.InSheetPart;

                ObjectHistory oh = objectHistories[sheetPart.Id];
                Transition t = CreateTransition(data.ActorName, Values.Face.Both);
                foreach (Values.FoldLine fl in data.SheetFoldActorSheetPartParameters.FoldLines)
                {
                    DrawToFold(fl, sheetPart, t);
                }

                oh.Transitions.Add(t);
            }
        }

        /// <summary>
        /// Adds two markers for one fold line into the given transition and returns that same
        /// transition: a mountain mark on Front and a valley mark on Back, both at the same
        /// position. The position is a translation to the line's point followed by the orientation
        /// for its direction.
        /// </summary>
        public Transition DrawToFold(Values.FoldLine foldLine, Objects.SheetPart sheetPart, Transition t)
        {
            var position = Values.Transformation.Identity
                * new Values.Translation(foldLine.Point.X, foldLine.Point.Y)
                * DirectionToOrientation(foldLine.LineDirection);

            Values.Length length = Values.Length.ZeroPT;

            // Left and Right take the part's height as the mark length, Up and Down take its
            // width; the size's first component is the part's width in every case.
            switch (foldLine.LineDirection)
            {
                case Values.Direction.Left:
                case Values.Direction.Right:
                    length = sheetPart.Size.Height;
                    break;
                case Values.Direction.Up:
                case Values.Direction.Down:
                    length = sheetPart.Size.Width;
                    break;
                default:
                    throw new InvalidOperationException("Unknown Direction " + foldLine.LineDirection);
            }

            t.Parameters.Add(new Attribute
            {
                Face = new FaceFromObjectHistory(oh => Values.Face.Front),
                Type = ValueType.Marker,
                MarkType = new MarkType
                {
                    MarkCategory = MarkCategory.FoldOrCut,
                    MarkId = "fold_mountain",
                    MarkPurpose = MarkPurpose.CropMarks,
                },
                Size = new Values.Size(
                    sheetPart.Size.Width,
                    length
                ),
                Transformation = position
            });

            t.Parameters.Add(new Attribute
            {
                Face = new FaceFromObjectHistory(oh => Values.Face.Back),
                Type = ValueType.Marker,
                MarkType = new MarkType
                {
                    MarkCategory = MarkCategory.FoldOrCut,
                    MarkId = "fold_valley",
                    MarkPurpose = MarkPurpose.CropMarks
                },
                Size = new Values.Size(
                    sheetPart.Size.Width,
                    length
                ),
                Transformation = position
            });

            return t;
        }

        /// <summary>
        /// Records the staples as two transitions on the same history, Front first and Back second,
        /// each holding a marker for every staple.
        /// </summary>
        public void ToStitch(Simulator.Actions.StitchActorData data)
        {
            log.Trace2("");

            Objects.SheetPart sheetPart = data.InSheetPart;
            List<Values.StapleSpec> staples = data.StitchActorSheetPartParameters.Staples;

            ObjectHistory oh = objectHistories[sheetPart.Id];

            oh.Transitions.Add(DrawToStitch(data.ActorName, sheetPart, staples, Values.Face.Front));
            oh.Transitions.Add(DrawToStitch(data.ActorName, sheetPart, staples, Values.Face.Back));
        }

        /// <summary>
        /// An empty staple list still yields a transition with no parameters. The mark id depends
        /// only on IsUpwards, and each staple is placed by its point and its angle.
        /// </summary>
        public Transition DrawToStitch(string actorName, Objects.SheetPart sheetPart, List<Values.StapleSpec> stitches, Values.Face face)
        {
            Transition t = CreateTransition(actorName, face);
            foreach (var s in stitches)
            {
                t.Parameters.Add(new Attribute
                {
                    Type = ValueType.Marker,
                    MarkType = new MarkType
                    {
                        MarkCategory = MarkCategory.StitchMarks,
                        MarkId = s.IsUpwards ? "stitch_back" : "stitch_front",
                        MarkPurpose = MarkPurpose.CropMarks
                    },
                    Size = s.Size,
                    Transformation = new Values.Transformation(
                        new Values.Translation(s.Point.X, s.Point.Y),
                        new Values.Orientation(s.Angle, false)
                    )
                });
            }
            return t;
        }

        /// <summary>
        /// The transition records the trim transformation itself plus the trim marks, and is added
        /// to the input part's history; the part keeps its history entry rather than getting a new
        /// one.
        /// </summary>
        public void ToTrim(Simulator.Actions.TrimActorData data)
        {
            log.Trace2("");

            ObjectHistory oh = objectHistories[data.InSheetPart.Id];

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            t.Transformations.Add(Tuple.Create(
                data.ActorName,
                data.Transformation
            ));

            List<Values.ParLine> trimmings = data.TrimActorSheetPartParameters.Trimmings;

            bool shouldPrintMarks = data.TrimActorSheetPartParameters.TrimSpec.Marks;
            DrawToTrim(t, data.InSheetPart, data.ResultSize, trimmings, shouldPrintMarks);

            oh.Transitions.Add(t);
        }

        /// <summary>
        /// Adds two kinds of markers. When shouldPrintMarks is set, "trim" marks are added first,
        /// shortened to the trimmed result and shown only on faces with content. "trim_preview"
        /// marks are always added, one per trim line, running across the whole untrimmed part.
        /// </summary>
        public Transition DrawToTrim(Transition t, Objects.SheetPart sheetPart, Values.Size resultSize, List<Values.ParLine> trimmings, bool shouldPrintMarks)
        {
            if (shouldPrintMarks)
            {
                // Segments are cut to resultSize, so a mark covers only the edge of the finished
                // piece and not the trimmed-off margin.
                List<Values.ParLineSegment> parLineSegments = DetermineParLineSegments(trimmings, sheetPart.Size, resultSize);

                foreach (var trimline in parLineSegments)
                {
                    Values.ParLine pl = trimline.Line;

                    var pos = Values.Transformation.Identity
                        * new Values.Translation(pl.Point.X, pl.Point.Y)
                        * DirectionToOrientation(pl.Direction);

                    t.Parameters.Add(new Attribute
                    {
                        Face = PrintedFacesQuery.FaceIfContent(Values.Face.Both),
                        Type = ValueType.Marker,
                        MarkType = new MarkType
                        {
                            MarkCategory = MarkCategory.Guillotine,
                            MarkId = "trim",
                            MarkPurpose = MarkPurpose.UserMarkType,
                        },
                        Size = new Values.Size(
                            Values.Length.ZeroPT,
                            trimline.Length
                        ),
                        Transformation = pos
                    });
                }
            }
            foreach (Values.ParLine pl in trimmings)
            {
                var pos = Values.Transformation.Identity
                    * new Values.Translation(pl.Point.X, pl.Point.Y)
                    * DirectionToOrientation(pl.Direction);

                Values.Length length = Values.Length.ZeroPT;

                switch (pl.Direction)
                {
                    case Values.Direction.Left:
                    case Values.Direction.Right:
                        length = sheetPart.Size.Height;
                        break;
                    case Values.Direction.Up:
                    case Values.Direction.Down:
                        length = sheetPart.Size.Width;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown Direction " + pl.Direction);
                }

                t.Parameters.Add(new Attribute
                {
                    Type = ValueType.Marker,
                    MarkType = new MarkType
                    {
                        MarkCategory = MarkCategory.Guillotine,
                        MarkId = "trim_preview",
                        MarkPurpose = MarkPurpose.CropMarks,
                    },
                    Size = new Values.Size(
                        Values.Length.ZeroPT,
                        length
                    ),
                    Transformation = pos
                });
            }

            return t;
        }

        /// <summary>
        /// Maps a line direction to the rotation that turns the mark into that direction: Right 0,
        /// Down 90, Left 180, Up 270. Any other value throws.
        /// </summary>
        public static Values.Orientation DirectionToOrientation(Values.Direction direction)
        {
            switch (direction)
            {
                case Values.Direction.Left:
                    return Values.Orientation.Rotate180;
                case Values.Direction.Down:
                    return Values.Orientation.Rotate90;
                case Values.Direction.Up:
                    return Values.Orientation.Rotate270;
                case Values.Direction.Right:
                    return Values.Orientation.Rotate0;
                default:
                    throw new InvalidOperationException("Unknown Direction " + direction);
            }
        }

        /// <summary>
        /// First pass: for each edge, finds how much is cut off. Left and Up lines give their own X
        /// or Y offset, Right and Down lines give the distance to the far edge; a later line of the
        /// same direction overwrites an earlier one. Second pass: one segment per line, with the
        /// same count and order as the input, shifted by those offsets and as long as the result
        /// size.
        /// </summary>
        public static List<Values.ParLineSegment> DetermineParLineSegments(List<Values.ParLine> trimmings, Values.Size originalSize, Values.Size resultSize)
        {
            Values.Length originalPosLeft = Values.Length.ZeroPT;
            Values.Length originalPosRight = Values.Length.ZeroPT;
            Values.Length originalPosTop = Values.Length.ZeroPT;
            Values.Length originalPosBottom = Values.Length.ZeroPT;

            // Example: on a 300 x 400 part, lines Left at X 10, Right at X 290, Up at Y 20 and
            // Down at Y 380 give left 10, right 10, bottom 20 and top 20.
            foreach (var pl in trimmings)
            {
                switch (pl.Direction)
                {
                    case Values.Direction.Left:
                        originalPosLeft = pl.Point.X;
                        break;
                    case Values.Direction.Right:
                        originalPosRight = originalSize.Width - pl.Point.X;
                        break;
                    case Values.Direction.Up:
                        originalPosBottom = pl.Point.Y;
                        break;
                    case Values.Direction.Down:
                        originalPosTop = originalSize.Height - pl.Point.Y;
                        break;
                    default:
                        // Any unknown direction throws here, in the first pass, so the second
                        // switch needs no default.
                        throw new InvalidOperationException();
                }
            }

            var res = new List<Values.ParLineSegment>();
            foreach (var pl in trimmings)
            {
                switch (pl.Direction)
                {
                    case Values.Direction.Left:
                        // Continuing the example, a Left line at (10, 400) starts its segment at
                        // (10, 380), so it spans only the result height.
                        res.Add(Values.ParLineSegment.Create(
                            pl.Point.X,
                            pl.Point.Y - originalPosTop,
                            pl.Direction,
                            resultSize.Height)
                        );
                        break;
                    case Values.Direction.Right:
                        // A Right line keeps its X and starts at the bottom offset, e.g. (290,
                        // 20).
                        res.Add(Values.ParLineSegment.Create(
                            pl.Point.X,
                            originalPosBottom,
                            pl.Direction,
                            resultSize.Height)
                        );
                        break;
                    case Values.Direction.Up:
                        // An Up line keeps its Y and starts at the left offset, e.g. (10, 20),
                        // spanning the result width.
                        res.Add(Values.ParLineSegment.Create(
                            originalPosLeft,
                            pl.Point.Y,
                            pl.Direction,
                            resultSize.Width)
                        );
                        break;
                    case Values.Direction.Down:
                        // A Down line at (300, 380) starts at (290, 380).
                        res.Add(Values.ParLineSegment.Create(
                            pl.Point.X - originalPosRight,
                            pl.Point.Y,
                            pl.Direction,
                            resultSize.Width)
                        );
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// One transition on the input's history gets a "SheetPart" child for each output part,
        /// each clipped to that part's size and holding only its last transformation step. An empty
        /// output list records a transition with no children.
        /// </summary>
        public void ToCut(Simulator.Actions.CutActorData data)
        {
            ObjectHistory oh = objectHistories[data.InSheetPart.Id];

            Transition t = CreateTransition(data.ActorName, Values.Face.Both);

            foreach (Objects.SheetPart sheetPart in data.OutSheetPart)
            {
                ObjectHistory soh = new ObjectHistory
                {
                    Type = "SheetPart"
                };

                // The indexer overwrites any existing entry for this Id instead of throwing,
                // unlike ToFold's Add.
                objectHistories[sheetPart.Id] = soh;

                soh.Transformations.Add(Tuple.Create(
                    data.ActorName,
                    sheetPart.TransformationSteps.Last()
                ));

                soh.ClipPath = sheetPart.Size.AsRectangle();
                t.Children.Add(soh);
            }

            oh.Transitions.Add(t);
        }

        /// <summary>
        /// Called with explicit values instead of an actor data object. The transformation is
        /// rebuilt from its orientation and translation through CreateTransformation rather than
        /// stored as given.
        /// </summary>
        public void ToOrientate(string actorName, Objects.SheetPart sheetPart, Values.Transformation transformation)
        {
            log.Trace2($"sheetPart = {sheetPart}, transformation = {transformation}");
            ObjectHistory oh = objectHistories[sheetPart.Id];

            Transition t = CreateTransition(actorName, Values.Face.Both);

            // The transformation sits on the transition, with no child history, so the part keeps
            // the same history entry.
            t.Transformations.Add(Tuple.Create(
                actorName,
                CreateTransformation(transformation.Orient, transformation.Trans)
            ));

            oh.Transitions.Add(t);
        }

        /// <summary>
        /// Punches one line per sheet part: the parameters give a single punch line and a punch
        /// type, which become a single marker transition.
        /// </summary>
        public void ToPunch(Simulator.Actions.PunchActorData data)
        {
            log.Trace2("");

            ObjectHistory oh = objectHistories[data.InSheetPart.Id];

            Simulator.Actions.PunchActorSheetPartParameters actorSheetPartParameters = data.PunchActorSheetPartParameters;

            oh.Transitions.Add(DrawToPunch(data.ActorName, data.InSheetPart, actorSheetPartParameters.PunchLine, actorSheetPartParameters.PunchSpec.PunchType));
        }

        public Transition DrawToPunch(string actorName, Objects.SheetPart sheetPart, Values.ParLine punchLine, Values.PunchType punchType)
        {
            Transition t = CreateTransition(actorName, Values.Face.Both);

            Values.Orientation orientation;
            // Same direction-to-rotation mapping as DirectionToOrientation: Right 0, Down 90, Left
            // 180, Up 270.
            switch (punchLine.Direction)
            {
                case Values.Direction.Left:
                    orientation = Values.Orientation.Rotate180;
                    break;
                case Values.Direction.Down:
                    orientation = Values.Orientation.Rotate90;
                    break;
                case Values.Direction.Up:
                    orientation = Values.Orientation.Rotate270;
                    break;
                case Values.Direction.Right:
                    orientation = Values.Orientation.Rotate0;
                    break;
                default:
                    throw new InvalidOperationException("Unknown Direction " + punchLine.Direction);
            }

            string markId;
            // Each of the four punch types has its own mark id; any other type throws before
            // anything is added to the transition.
            switch (punchType)
            {
                case Values.PunchType.Fixed:
                    markId = "punch_fixed";
                    break;
                case Values.PunchType.Four:
                    markId = "punch_four";
                    break;
                case Values.PunchType.Three:
                    markId = "punch_three";
                    break;
                case Values.PunchType.Two:
                    markId = "punch_two";
                    break;
                default:
                    throw new InvalidOperationException("Unknown PunchType " + punchType);
            }

            // Unlike fold and trim marks, this marker sets no Size; only its position and rotation
            // are given.
            t.Parameters.Add(new Attribute
            {
                Type = ValueType.Marker,
                MarkType = new MarkType
                {
                    MarkCategory = MarkCategory.Perforating,
                    MarkId = markId,
                    MarkPurpose = MarkPurpose.CropMarks
                },
                Transformation = new Values.Transformation(
                    new Values.Translation(punchLine.Point.X, punchLine.Point.Y),
                    orientation
                )
            });

            return t;
        }
    }
}
