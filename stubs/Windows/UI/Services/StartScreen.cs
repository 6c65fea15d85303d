// Stand-in for Windows.UI.StartScreen (WinRT): secondary tiles pinned to a start screen kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.StartScreen
{
    public enum TileSize
    {
        Square150x150 = 3
    }

    public sealed class SecondaryTile
    {
        private static readonly Dictionary<string, SecondaryTile> Pinned = new Dictionary<string, SecondaryTile>();

        public SecondaryTile(string tileId)
        {
            TileId = tileId;
        }

        public SecondaryTile(string tileId, string displayName, string arguments, Uri square150x150Logo, TileSize desiredSize)
        {
            TileId = tileId;
            DisplayName = displayName;
            Arguments = arguments;
        }

        public string TileId { get; set; }

        public string DisplayName { get; set; }

        public string Arguments { get; set; }

        public static bool Exists(string tileId)
        {
            lock (Pinned)
            {
                return tileId != null && Pinned.ContainsKey(tileId);
            }
        }

        public IAsyncOperation<bool> RequestCreateAsync()
        {
            lock (Pinned)
            {
                Pinned[TileId] = this;
            }
            return Task.FromResult(true).AsAsyncOperation();
        }

        public IAsyncOperation<bool> RequestDeleteAsync()
        {
            bool removed;
            lock (Pinned)
            {
                removed = Pinned.Remove(TileId);
            }
            return Task.FromResult(removed).AsAsyncOperation();
        }
    }
}
