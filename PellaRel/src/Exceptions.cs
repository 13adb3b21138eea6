/*
 * Exception types with no added data, which let callers tell failure kinds apart by type in catch
 * clauses. Only UnprocessableEntityException can also carry a message.
 */
namespace PellaRel
{
	public class TokenExpiredException : System.Exception
	{
        public TokenExpiredException()
        {
        }
    }

    public class ResetFailedException : System.Exception
    {
        public ResetFailedException()
        {
        }
    }

    public class NotAuthorizedException : System.Exception
    {
        public NotAuthorizedException()
        {
        }
    }

    public class AccountNotActivatedException : System.Exception
    {
        public AccountNotActivatedException()
        {
        }
    }

    public class UnprocessableEntityException : System.Exception
	{
        public UnprocessableEntityException()
        {
        }

        public UnprocessableEntityException(string message)
            : base(message)
        {
        }
	}
}
