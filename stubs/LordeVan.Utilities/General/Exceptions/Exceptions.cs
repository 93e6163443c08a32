// Stands in for the exception classes of LordeVan.Utilities.General.Exceptions in the maker's utility library
// (not published). Callers throw them with a message (and sometimes an inner exception), catch them by type and
// read only Message.
using System;

namespace LordeVan.Utilities.General.Exceptions
{
    /// <summary>The user lacks the permission for the action.</summary>
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message) : base(message) { }

        public PermissionDeniedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>Data sent by the caller is not valid.</summary>
    public class DataValidationException : Exception
    {
        public DataValidationException(string message) : base(message) { }

        public DataValidationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The record asked for does not exist.</summary>
    public class EntityDoesNotExistException : Exception
    {
        public EntityDoesNotExistException(string message) : base(message) { }

        public EntityDoesNotExistException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The object or the data is in a state that does not allow the action.</summary>
    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }

        public IllegalStateException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A remote service could not be reached.</summary>
    public class RemoteConnectionException : Exception
    {
        public RemoteConnectionException(string message) : base(message) { }

        public RemoteConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A setting is missing or wrong.</summary>
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message) { }

        public ConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A remote service refused or failed a transaction.</summary>
    public class RemoteTransactionException : Exception
    {
        public RemoteTransactionException(string message) : base(message) { }

        public RemoteTransactionException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The record was changed by someone else since it was read.</summary>
    public class SyncException : Exception
    {
        public SyncException(string message) : base(message) { }

        public SyncException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The search criteria are not valid.</summary>
    public class InvalidSearchCriteriaException : Exception
    {
        public InvalidSearchCriteriaException(string message) : base(message) { }

        public InvalidSearchCriteriaException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The record is still referenced by other records.</summary>
    public class ForeignKeyException : Exception
    {
        public ForeignKeyException(string message) : base(message) { }

        public ForeignKeyException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A record with the same unique value already exists.</summary>
    public class UniqueViolationException : Exception
    {
        public UniqueViolationException(string message) : base(message) { }

        public UniqueViolationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A path does not match the expected one.</summary>
    public class PathMismatchException : Exception
    {
        public PathMismatchException(string message) : base(message) { }

        public PathMismatchException(string message, Exception innerException) : base(message, innerException) { }
    }
}
