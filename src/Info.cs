/*
 * Carries data between callers and the database mapping: enums for task status, priority and
 * duration comparison, and plain objects for users, projects, tasks and a user's assignment to a
 * project. ProjectInfo and TaskInfo are filled from mapped Project and Task rows, while UserInfo
 * takes each value separately. TaskInfo turns the one-letter Status and Priority codes of a row
 * back into enum members. Names, descriptions and task fields have setters, so a caller can edit
 * an object and pass it back, as the tests do with UpdateUser, UpdateProject and UpdateTask.
 */
using System;
using System.Linq;

namespace TaskPlannerDatabase
{
	/// <summary>
	/// FromSymbol finds a member by its first letter, so every member here and in TaskPriority must
	/// start with a different letter. A new member that shares a letter would never be read back,
	/// since the member declared first wins.
	/// </summary>
	public enum TaskStatus
	{
		NotStarted,
		InProgress,
		Paused,
		Finished,
	}

	public enum TaskPriority
	{
		Low,
		Medium,
		High,
	}

	public enum ComparisonOperator
	{
		Equal,
		Greater,
		Less,
	}

	public sealed class UserInfo
	{
		private readonly int mUserID;
		private readonly bool mIsAdmin;
		private readonly DateTime mDateCreated;
		private string mLogin;
		private string mFirstName;
		private string mLastName;

		public UserInfo(int userID, string login, string firstName, string lastName, bool isAdmin, DateTime dateCreated)
		{
			mUserID = userID;
			mLogin = login;
			mFirstName = firstName;
			mLastName = lastName;
			mIsAdmin = isAdmin;
			mDateCreated = dateCreated;
		}

		public int UserID
		{
			get { return mUserID; }
		}

		public string Login
		{
			get { return mLogin; }
			set { mLogin = value; }
		}

		public string FirstName
		{
			get { return mFirstName; }
			set { mFirstName = value; }
		}

		public string LastName
		{
			get { return mLastName; }
			set { mLastName = value; }
		}

		public bool IsAdmin
		{
			get { return mIsAdmin; }
		}

		public DateTime DateCreated
		{
			get { return mDateCreated; }
		}
	}

	public sealed class ProjectInfo
	{
		private readonly int mProjectID;
		private string mProjectName;
		private string mDescription;

		public ProjectInfo(Project project)
		{
			mProjectID = project.ProjectID;
			mProjectName = project.ProjectName;
			mDescription = project.Description;
		}

		public int ProjectID
		{
			get { return mProjectID; }
		}

		public string ProjectName
		{
			get { return mProjectName; }
			set { mProjectName = value; }
		}

		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}
	}

	public sealed class TaskInfo
	{
		private readonly int mTaskID;
		private string mTaskName;
		private string mTaskDescription;
		private DateTime? mStartTime;
		private DateTime? mPauseTime;
		private int mTaskDuration;
		private TaskPriority mPriority;
		private TaskStatus mStatus;

		/// <summary>
		/// Copies the row's values; FromSymbol throws when a code matches no member, for example a
		/// Status of "X".
		/// </summary>
		public TaskInfo(Task task)
		{
			mTaskID = task.TaskID;
			mTaskName = task.TaskName;
			mTaskDescription = task.TaskDescription;
			mStartTime = task.StartTime;
			// The row's StopTime is exposed here as PauseTime.
			mPauseTime = task.StopTime;
			mTaskDuration = task.TaskDuration;
			mPriority = FromSymbol<TaskPriority>(task.Priority);
			mStatus = FromSymbol<TaskStatus>(task.Status);
		}

		public int TaskID
		{
			get { return mTaskID; }
		}

		public string TaskName
		{
			get { return mTaskName; }
			set { mTaskName = value; }
		}

		public string TaskDescription
		{
			get { return mTaskDescription; }
			set { mTaskDescription = value; }
		}

		public DateTime? StartTime
		{
			get { return mStartTime; }
			set { mStartTime = value; }
		}

		public DateTime? PauseTime
		{
			get { return mPauseTime; }
			set { mPauseTime = value; }
		}

		public int TaskDuration
		{
			get { return mTaskDuration; }
			set { mTaskDuration = value; }
		}

		public TaskPriority Priority
		{
			get { return mPriority; }
			set { mPriority = value; }
		}

		public TaskStatus Status
		{
			get { return mStatus; }
			set { mStatus = value; }
		}

		/// <summary>
		/// Overwrites every field but TaskID, so the target keeps its identity while taking another
		/// object's data.
		/// </summary>
		public void CopyDataFrom(TaskInfo task)
		{
			mTaskName = task.TaskName;
			mTaskDescription = task.TaskDescription;
			mStartTime = task.StartTime;
			mPauseTime = task.PauseTime;
			mTaskDuration = task.TaskDuration;
			mPriority = task.Priority;
			mStatus = task.Status;
		}

		/// <summary>
		/// Walks the members in declared order and returns the first whose name starts with symbol:
		/// "P" gives Paused, "H" gives High.
		/// </summary>
		private static T FromSymbol<T>(string symbol)
		{
			// The stored code is the first letter of the member's name, as TaskPlannerManager
			// writes it.
			return Enum.GetValues(typeof(T)).Cast<T>().First(value => value.ToString().Substring(0, 1) == symbol);
		}
	}

	public sealed class ProjectAccessInfo
	{
		private readonly UserInfo mUser;
		private readonly bool mIsAssigned;

		public ProjectAccessInfo(UserInfo user, bool isAssigned)
		{
			mUser = user;
			mIsAssigned = isAssigned;
		}

		public UserInfo User
		{
			get { return mUser; }
		}

		public bool IsAssigned
		{
			get { return mIsAssigned; }
		}
	}
}
