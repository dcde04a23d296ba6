// Stand-in for UnityEngine.Events (UnityAction, UnityEvent). Not the real engine: a list of
// listeners; Instantiate remaps listeners that point into a cloned tree, as Unity's persistent
// calls do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }

        internal UnityEvent Remapped(Func<object, object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy._listeners = _listeners.Select(d =>
            {
                object target = remap(d.Target);
                return target == d.Target ? d : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, d.Method);
            }).ToList();
            return copy;
        }
    }
}
