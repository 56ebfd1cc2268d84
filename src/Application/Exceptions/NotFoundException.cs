/*
 * Exception whose message names the missing type and ID, e.g. "Job with ID "5" not found."
 */
using System;

namespace FenvoRix.OnSite.Application.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException(Type notFoundType, object notFoundID) : base($"{notFoundType.Name} with ID \"{notFoundID}\" not found.") { }
    }

}
