/*
 * Pairs a command type with a string value to set.
 */
using Core.Model;

namespace Core.Model.Edp
{
    public class EdpCommandRequest : IEdpCommandRequest
    {
        public string SetValue { get; set; }
       public CommandType CommandType { get; set; }
    }
}
