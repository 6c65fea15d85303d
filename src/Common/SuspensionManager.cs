using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace PerfectTube.Common
{
    internal sealed class SuspensionManager
    {
        private static Dictionary<string, object> _sessionState = new Dictionary<string, object>();
        private static readonly List<WeakReference<Frame>> _registeredFrames = new List<WeakReference<Frame>>();
        private static readonly Dictionary<Frame, string> _frameKeys = new Dictionary<Frame, string>();
        private static readonly Dictionary<Frame, Dictionary<string, object>> _frameStates = new Dictionary<Frame, Dictionary<string, object>>();
        private const string SessionStateFilename = "_sessionState.xml";

        public static async Task SaveAsync()
        {
            try
            {
                foreach (var weakFrameReference in _registeredFrames.ToArray())
                {
                    Frame frame;
                    if (weakFrameReference.TryGetTarget(out frame))
                    {
                        SaveFrameNavigationState(frame);
                    }
                }

                var sessionData = new MemoryStream();
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(sessionData, _sessionState);

                StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(SessionStateFilename, CreationCollisionOption.ReplaceExisting);
                using (Stream fileStream = await file.OpenStreamForWriteAsync())
                {
                    sessionData.Seek(0, SeekOrigin.Begin);
                    await sessionData.CopyToAsync(fileStream);
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }

        public static async Task RestoreAsync()
        {
            _sessionState = new Dictionary<string, object>();
            _frameStates.Clear();

            try
            {
                StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(SessionStateFilename);
                using (var inStream = (await file.OpenReadAsync()).AsStreamForRead())
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    _sessionState = (Dictionary<string, object>)serializer.ReadObject(inStream);
                }

                foreach (var weakFrameReference in _registeredFrames.ToArray())
                {
                    Frame frame;
                    if (weakFrameReference.TryGetTarget(out frame))
                    {
                        RestoreFrameNavigationState(frame);
                    }
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }

        public static void RegisterFrame(Frame frame, string sessionStateKey)
        {
            _frameKeys[frame] = sessionStateKey;
            _registeredFrames.Add(new WeakReference<Frame>(frame));
            RestoreFrameNavigationState(frame);
        }

        public static Dictionary<string, object> SessionStateForFrame(Frame frame)
        {
            Dictionary<string, object> frameState;
            if (_frameStates.TryGetValue(frame, out frameState))
            {
                return frameState;
            }
            string frameSessionKey;
            if (_frameKeys.TryGetValue(frame, out frameSessionKey))
            {
                object state;
                if (!_sessionState.TryGetValue("_Frame-" + frameSessionKey, out state) || !(state is Dictionary<string, object>))
                {
                    state = new Dictionary<string, object>();
                    _sessionState["_Frame-" + frameSessionKey] = state;
                }
                frameState = (Dictionary<string, object>)state;
            }
            else
            {
                frameState = new Dictionary<string, object>();
            }
            _frameStates[frame] = frameState;
            return frameState;
        }

        private static void RestoreFrameNavigationState(Frame frame)
        {
            var frameState = SessionStateForFrame(frame);
            if (frameState.ContainsKey("Navigation"))
            {
                frame.SetNavigationState((string)frameState["Navigation"]);
            }
        }

        private static void SaveFrameNavigationState(Frame frame)
        {
            var frameState = SessionStateForFrame(frame);
            frameState["Navigation"] = frame.GetNavigationState();
        }
    }

    public class SuspensionManagerException : Exception
    {
        public SuspensionManagerException(Exception e)
            : base("SuspensionManager failed", e)
        {
        }
    }
}
