using System;
using System.Linq;

namespace MotionStudio.OscilloScope.DataBase
{
    /// <summary>
    /// Picks the adapter of a scope file format by its extension.
    /// </summary>
    public static class DbAdapterFactory
    {
        /// <summary>
        /// A new adapter whose Extension matches, ignoring case, for example "lscsf".
        /// </summary>
        public static IDbAdapter Create(string extension)
        {
            var adapter = new IDbAdapter[] { new LscsfDbAdapter() }
                .FirstOrDefault(a => string.Equals(a.Extension, extension, StringComparison.OrdinalIgnoreCase));
            if (adapter == null)
            {
                throw new NotSupportedException(string.Format("No adapter reads .{0} files.", extension));
            }

            return adapter;
        }
    }
}
