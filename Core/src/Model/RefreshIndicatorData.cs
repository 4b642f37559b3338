/*
 * Holds no data; its sole member is an empty parameterless constructor.
 */
using Common.Extensions;
using Core.Parsers.TokenHandlers;

namespace Core.Model
{
    public class RefreshIndicatorData
    {
        #region Constructors

        public RefreshIndicatorData()
        {
        }
        
        #endregion
    }
}
