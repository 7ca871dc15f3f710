using EnvironmentSelectionUtility.Data.RegistryTools;
using System;

namespace EnvironmentSelectionUtility.Data
{
    /// <summary>
    /// Singleton access to the registry reader and writer.
    /// </summary>
    public class RegistryUtility
    {
        /// <summary>
        /// Lazy instance of this class, to implement singleton design pattern.
        /// </summary>
        private static readonly Lazy<RegistryUtility> _lazy = new Lazy<RegistryUtility>( () => { return new RegistryUtility(); } );

        private RegistryReader _reader = new RegistryReader();
        private RegistryWriter _writer = new RegistryWriter();

        /// <summary>
        /// Gets the instance of this class.
        /// </summary>
        public static RegistryUtility Instance { get { return _lazy.Value; } }

        public RegistryReader Reader { get { return _reader; } }

        public RegistryWriter Writer { get { return _writer; } }
    }
}
