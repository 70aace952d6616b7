// Stand-in for the InControl input plug-in: action sets, actions, binding listening and saving.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public class BindingListenOptions
    {
        public bool IncludeControllers, IncludeUnknownControllers, IncludeNonStandardControls;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
    }

    public abstract class PlayerActionSet
    {
        static readonly List<PlayerActionSet> sets = new List<PlayerActionSet>();
        static ActionSetUpdater updater;
        static readonly Key[] keys = Enum.GetValues<Key>();

        readonly List<PlayerAction> actions = new List<PlayerAction>();
        public BindingListenOptions ListenOptions = new BindingListenOptions();
        internal PlayerAction listening;
        internal BindingSource replacing;
        internal int listenFrame;

        protected PlayerActionSet()
        {
            sets.Add(this);
            if (!updater)
            {
                updater = new GameObject("InControl").AddComponent<ActionSetUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(updater.gameObject);
            }
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            var a = new PlayerAction(name, this);
            actions.Add(a);
            return a;
        }

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive) =>
            new PlayerOneAxisAction(negative, positive);

        /// <summary>
        /// Saved here as readable text, each action's name, an equals sign and its comma-separated
        /// bindings, joined by semicolons, while InControl's Save gives base64-encoded binary data.
        /// </summary>
        public string Save() =>
            string.Join(";", actions.Select(a => a.Name + "=" + string.Join(",", a.bindings.Select(b => b.Save()))));

        public void Load(string data)
        {
            foreach (string entry in data.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = entry.Split('=');
                PlayerAction a = actions.Find(x => x.Name == kv[0]);
                if (a == null) continue;
                a.bindings.Clear();
                a.bindings.AddRange(kv[1].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(BindingSource.Parse));
            }
        }

        internal static void UpdateAll()
        {
            foreach (PlayerActionSet s in sets.ToArray()) s.Update();
        }

        void Update()
        {
            if (listening == null || Time.frameCount <= listenFrame) return;
            // Listening here only checks keyboard keys and never reads the Include options, while
            // InControl also picks up controller input when IncludeControllers is set.
            foreach (Key k in keys)
            {
                var found = new KeyBindingSource(k);
                if (!found.Read(true)) continue;
                PlayerAction a = listening;
                if (ListenOptions.OnBindingFound == null || ListenOptions.OnBindingFound(a, found))
                {
                    int i = a.bindings.FindIndex(b => b == replacing);
                    if (i < 0) a.bindings.Add(found); else a.bindings[i] = found;
                    if (listening == a) listening = null;
                }
                return;
            }
        }
    }

    public class PlayerAction
    {
        public readonly string Name;
        readonly PlayerActionSet owner;
        internal readonly List<BindingSource> bindings = new List<BindingSource>();
        public readonly ReadOnlyCollection<BindingSource> Bindings;

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            this.owner = owner;
            Bindings = bindings.AsReadOnly();
        }

        public void AddDefaultBinding(Key key) => bindings.Add(new KeyBindingSource(key));
        public void AddDefaultBinding(InputControlType control) => bindings.Add(new DeviceBindingSource(control));

        public bool IsPressed => bindings.Any(b => b.Read(false));
        public bool WasPressed => bindings.Any(b => b.Read(true));
        public bool IsListeningForBinding => owner.listening == this;

        public void ListenForBindingReplacing(BindingSource binding)
        {
            owner.listening = this;
            owner.replacing = binding;
            owner.listenFrame = Time.frameCount;
        }

        public void StopListeningForBinding()
        {
            if (IsListeningForBinding) owner.listening = null;
        }
    }

    public class PlayerOneAxisAction
    {
        readonly PlayerAction negative, positive;

        internal PlayerOneAxisAction(PlayerAction negative, PlayerAction positive)
        {
            this.negative = negative;
            this.positive = positive;
        }

        /// <summary>
        /// The axis here is only -1, 0 or 1, from whether each action is pressed, while InControl
        /// gives analog values from sticks and triggers.
        /// </summary>
        public static implicit operator float(PlayerOneAxisAction a) =>
            (a.positive.IsPressed ? 1 : 0) - (a.negative.IsPressed ? 1 : 0);
    }

    class ActionSetUpdater : MonoBehaviour
    {
        void Update() => PlayerActionSet.UpdateAll();
    }
}
