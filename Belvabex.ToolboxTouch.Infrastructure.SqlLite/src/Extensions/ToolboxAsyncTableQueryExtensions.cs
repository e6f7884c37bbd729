using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Extensions
{
    public static class ToolboxAsyncTableQueryExtensions
    {
        /// <summary>
        /// Narrows the query to rows not flagged as deleted (IsDeleted false).
        /// </summary>
        public static IToolboxAsyncTableQuery<T> FilterDeletedItems<T>(this IToolboxAsyncTableQuery<T> query)
            where T : class, IHasDeleteFlag
        {
            return query.Where(x => !x.IsDeleted);
        }
    }
}
