namespace RailgunnerTweaks
{
    internal abstract class Feature
    {
        public abstract string Name { get; }

        // A feature is hooked only while it has something to change
        protected abstract bool ShouldBeHooked { get; }
        protected abstract void Hook();
        protected abstract void Unhook();

        // For a feature that caches values built from the config rather than reading them live, called whether or not ShouldBeHooked changed
        public virtual void OnConfigChanged(BepInEx.Configuration.ConfigEntryBase changedSetting) { }

        public void Refresh()
        {
            bool shouldBeHooked = ShouldBeHooked;
            // Hook and Unhook run only on a real change of state, so an event handler is never
            // added twice and never removed when it was never added.
            if (shouldBeHooked == isHooked)
            {
                return;
            }

            try
            {
                if (shouldBeHooked)
                {
                    Hook();
                }
                else
                {
                    Unhook();
                }

                // Set only after Hook or Unhook returns, so a failed attempt leaves the old state
                // and the next Refresh tries again.
                isHooked = shouldBeHooked;
                Log.Info($"{Name}: {(shouldBeHooked ? "enabled" : "disabled")}");
            }
            // A failed patch is a broken feature, not a broken plugin: the catch-all stops an exception from escaping into the game's call-stack
            catch (System.Exception e)
            {
                Log.Error($"{Name}: failed to {(shouldBeHooked ? "enable" : "disable")}: {e}");
            }
        }

        private bool isHooked;
    }
}
