/*
 * Static broadcast telling subscribers whether closing is allowed: Disable raises false and Enable
 * raises true. With no subscribers, nothing happens.
 */
using System;

namespace SetupWPF.Model.events
{
    public class CloseEnableEvent
    {
        public static event Action<bool> OnChanged;
        
        public static void Disable()
        {
            OnChanged?.Invoke(false);
        }
        
        public static void Enable()
        {
            OnChanged?.Invoke(true);
        }
    }
}
