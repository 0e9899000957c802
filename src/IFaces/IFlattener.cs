/*
 * Turns a sheet into a SheetRendering through one Flatten call.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.RenderValues;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
   public interface IFlattener
   {
      SheetRendering Flatten(Sheet sheet);
   }
} 
