/*
 * Creates numbered sheets and keeps them in creation order so that they can be walked once through
 * MoveNext and Current. Ids start at 1 and rise by one per sheet, and for each distinct media
 * description the factory counts how many sheets already used it, passing that count to the new
 * sheet.
 */
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib
{
    internal class SheetFactory : ISheetCreator, ISheetEnumerator
    {
        private int _currentSheetId;
        readonly LinkedList<Sheet> _createdSheets;
        readonly Dictionary<MediaDescription, int> _usedMedia;
        readonly DeliversetSettings _deliversetSettings;

        private LinkedListNode<Sheet> _currentEnumerationSheet;

        public Sheet Current => _currentEnumerationSheet != null ? _currentEnumerationSheet.Value :
                                throw new System.InvalidOperationException("No sheet created yet");

        public int CurrentSheetId => _currentSheetId;

        public int NextSheetId => _currentSheetId + 1;

        public SheetFactory(DeliversetSettings deliversetSettings)
        {
            _createdSheets = new LinkedList<Sheet>();
            _usedMedia = new Dictionary<MediaDescription, int>();
            _deliversetSettings = deliversetSettings;
        }

        public Sheet CreateSheet(MediaFeedEdge feedEdge, MediaDescription mediaDescription, MediaSource mediaSource)
        {
            // Only the first sheet, id 1, receives the deliverset settings; every later sheet gets
            // null.
            DeliversetSettings originalSettings = (_currentSheetId == 0) ? _deliversetSettings : null;

            _currentSheetId++;
            // mediaAccess is the count before this sheet: the first sheet on a media gets 0, the
            // second gets 1, and so on.
            var mediaAccess = (_usedMedia.ContainsKey(mediaDescription)) ? _usedMedia[mediaDescription] : 0;
            _usedMedia[mediaDescription] = mediaAccess + 1;

            var newSheet = new Sheet(_currentSheetId, mediaDescription, mediaAccess, feedEdge, mediaSource, originalSettings);
            _createdSheets.AddLast(newSheet);

            return newSheet;
        }

        public bool MoveNext()
        {
            // The first call moves onto the first sheet. At the last sheet it returns false and
            // stays put, so a sheet created later is still reached by a further call.
            if (_currentEnumerationSheet == null)
            {
                _currentEnumerationSheet = _createdSheets.First;
                return (_currentEnumerationSheet != null);
            }

            if (_currentEnumerationSheet.Next == null)
                return false;

            _currentEnumerationSheet = _currentEnumerationSheet.Next;
            return true;
        }
    }
}
