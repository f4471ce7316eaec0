// Stand-in for the phone's audio player (Plugin.MediaManager): there is no audio device here, so
// it keeps the player's state and current item and prints one line on each change.
using System;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Player;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static MediaManagerImplementation Current { get; set; } = new MediaManagerImplementation();
    }

    public class MediaManagerImplementation
    {
        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
        public event EventHandler<StateChangedEventArgs> StateChanged;
        public float Speed { get; set; } = 1;
        public MediaQueue Queue { get; } = new MediaQueue();
        public MediaExtractor Extractor { get; } = new MediaExtractor();
        public NotificationManager Notification { get; } = new NotificationManager();

        /// <summary>
        /// Nothing is fetched or played here; the state goes to Playing at once, where the
        /// library's player opens and plays the stream.
        /// </summary>
        public Task<MediaItem> Play(string uri)
        {
            Queue.Current = new MediaItem { MediaUri = uri };
            SetState(MediaPlayerState.Playing);
            return Task.FromResult<MediaItem>(Queue.Current);
        }

        public Task Pause()
        {
            SetState(MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public void SetState(MediaPlayerState state)
        {
            State = state;
            Console.WriteLine("[reproductor] " + state + (Queue.Current == null ? "" : " " + Queue.Current.MediaUri));
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }
    }

    public class MediaQueue
    {
        public MediaItem Current { get; set; }
    }

    public class MediaExtractor
    {
        /// <summary>
        /// Only marks the item as extracted; no title, artist or image is read from the stream,
        /// unlike the library's extractor, which fills these in.
        /// </summary>
        public Task<MediaItem> UpdateMediaItem(MediaItem mediaItem)
        {
            mediaItem.IsMetadataExtracted = true;
            return Task.FromResult(mediaItem);
        }
    }

    public class NotificationManager
    {
        public void UpdateNotification()
        {
            var item = CrossMediaManager.Current.Queue.Current;
            Console.WriteLine("[notificación] " + item?.Title + " - " + item?.Artist);
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state) => State = state;
        public MediaPlayerState State { get; }
    }
}

namespace MediaManager.Player
{
    public enum MediaPlayerState { Stopped, Loading, Buffering, Playing, Paused, Failed }
}

namespace MediaManager.Library
{
    public class MediaItem
    {
        public string MediaUri { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public bool IsMetadataExtracted { get; set; }
        public object AlbumImage { get; set; }
        public string AlbumImageUri { get; set; }
        public object DisplayImage { get; set; }
        public string DisplayImageUri { get; set; }
        public object Image { get; set; }
        public string ImageUri { get; set; }
    }
}
