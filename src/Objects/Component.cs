using System.Collections.Generic;

namespace Belrezo.Licensing.Objects
{
    /// <summary>
    /// A licensed component and its settings.
    /// </summary>
    public class Component
    {
        /// <summary>
        /// Gets or sets the component name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets whether the component is valid; null when the server did not say.
        /// </summary>
        public bool? IsValid { get; set; }

        /// <summary>
        /// Gets or sets the server's message for the component.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the component settings (metadata).
        /// </summary>
        public List<ComponentSetting> Settings { get; set; } = new List<ComponentSetting>();
    }

    /// <summary>
    /// One setting of a component.
    /// </summary>
    public class ComponentSetting
    {
        /// <summary>
        /// Gets or sets the setting name.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the setting value.
        /// </summary>
        public string Value { get; set; }
    }
}
