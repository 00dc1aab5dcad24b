// Stand-in for the EasyAR tracker, not the SDK: the tracker only keeps the image targets bound to it; nothing is tracked.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public enum StorageType { Absolute }

    public class TrackerBehaviour : MonoBehaviour
    {
        public readonly List<ImageTargetBehaviour> Targets = new List<ImageTargetBehaviour>();
    }

    public class ImageTargetBehaviour : MonoBehaviour
    {
        public StorageType Storage;
        public string Path;
        public string Name;
        public Vector2 Size;
        public bool ActiveTargetOnStart;

        public void Bind(TrackerBehaviour tracker)
        {
            tracker.Targets.Add(this);
        }
    }
}
