/*
 * Reports how a TaskPlannerManager call ended: Success has no message and a null Cause, and
 * Failure has both.
 */
namespace TaskPlannerDatabase
{
	public enum ErrorCause
	{
		UniquenessViolation,
		UserWasDeleted,
		ProjectWasDeleted,
		TaskWasDeleted,
		Other,
	}

	public sealed class OperationResult
	{
		private readonly bool mIsSuccess;
		private readonly string mMessage;
		private readonly ErrorCause? mCause;

		/// <summary>
		/// Private, so the two factories are the only way in and Cause is null exactly when
		/// IsSuccess is true.
		/// </summary>
		private OperationResult(bool isSuccess, string message, ErrorCause? cause)
		{
			mIsSuccess = isSuccess;
			mMessage = message;
			mCause = cause;
		}

		public bool IsSuccess
		{
			get { return mIsSuccess; }
		}

		public string Message
		{
			get { return mMessage; }
		}

		public ErrorCause? Cause
		{
			get { return mCause; }
		}

		public static OperationResult Success()
		{
			return new OperationResult(true, null, null);
		}

		public static OperationResult Failure(string message, ErrorCause cause)
		{
			return new OperationResult(false, message, cause);
		}
	}
}
