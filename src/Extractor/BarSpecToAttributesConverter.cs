/*
 * Converts an optional bar specification and a sheet part size into a sequence of attributes; the
 * specification may be null.
 */
using System;
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Attribute = Ixvera.Dorronex.Sheela.Lib.Extractor.Attribute;

namespace Ixvera.Dorronex.Sheela.Lib.Extractor
{
	internal delegate IEnumerable<Attribute> BarSpecToAttributesConverter(BarSpec? barSpec,
	                                                                      Size sheetPartSize);
}
