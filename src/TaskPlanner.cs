/*
 * Maps the TaskPlanner database for LINQ to SQL through attributes. TaskPlanner is the context: it
 * exposes the Users, Projects, Tasks and UserProjects tables and calls four stored procedures by
 * reflecting on its own methods. User, Project, Task and UserProject are the row classes, and they
 * refer to each other only through plain ID columns. GetProjectAccessInfoResult receives the rows
 * of the access procedure.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Reflection;

namespace TaskPlannerDatabase
{
	// The LINQ to SQL data context of the TaskPlanner database, mapped by attributes. Every column
	// but the key is matched with UpdateCheck.Never, since updates and deletes attach an object
	// that holds only the key; User.IsOnline alone is checked.
	[Database(Name = "TaskPlanner")]
	public sealed class TaskPlanner : DataContext
	{
		/// <summary>
		/// This is shared by every context, so the attribute model of these classes is built once
		/// rather than once per TaskPlanner.
		/// </summary>
		private static readonly MappingSource mMappingSource = new AttributeMappingSource();

		/// <summary>
		/// connection goes to DataContext unchanged, as a connection string or a database file
		/// name.
		/// </summary>
		public TaskPlanner(string connection)
			: base(connection, mMappingSource)
		{
		}

		/// <summary>
		/// GetTable returns the same Table for a given context each time, so inserts and deletes
		/// queued on it wait there until SubmitChanges.
		/// </summary>
		public Table<User> Users
		{
			get { return GetTable<User>(); }
		}

		public Table<Project> Projects
		{
			get { return GetTable<Project>(); }
		}

		public Table<Task> Tasks
		{
			get { return GetTable<Task>(); }
		}

		public Table<UserProject> UserProjects
		{
			get { return GetTable<UserProject>(); }
		}

		/// <summary>
		/// ExecuteMethodCall reads the Function attribute and the parameter names from this
		/// method's MethodInfo, so the call must stay inside this method. The rows come back as an
		/// ISingleResult, which can be enumerated only once.
		/// </summary>
		[Function(Name = "dbo.GetProjectAccessInfo")]
		public ISingleResult<GetProjectAccessInfoResult> GetProjectAccessInfo(int? projectID)
		{
			return (ISingleResult<GetProjectAccessInfoResult>)ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), projectID).ReturnValue;
		}

		/// <summary>
		/// Returns the procedure's RETURN value, and a null taskID is sent as SQL NULL; what the
		/// number means belongs to the procedure.
		/// </summary>
		[Function(Name = "dbo.StartTask")]
		public int StartTask(int? taskID)
		{
			return (int)ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), taskID).ReturnValue;
		}

		[Function(Name = "dbo.PauseTask")]
		public int PauseTask(int? taskID)
		{
			return (int)ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), taskID).ReturnValue;
		}

		[Function(Name = "dbo.FinishTask")]
		public int FinishTask(int? taskID)
		{
			return (int)ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), taskID).ReturnValue;
		}
	}

	/// <summary>
	/// Password, Salt and IterationsNumber hold the same kinds of value as HashCalculator's hash,
	/// salt and iteration count, so a stored hash can be recomputed from the stored salt and count.
	/// </summary>
	[Table(Name = "dbo.Users")]
	public sealed class User
	{
		private int mUserID;
		private string mLogin;
		private string mFirstName;
		private string mLastName;
		private Binary mPassword;
		private Binary mSalt;
		private short mIterationsNumber;
		private bool mIsAdmin;
		private bool mIsOnline;
		private DateTime? mDateCreated;

		/// <summary>
		/// The database assigns this on insert and it is read back into this property; any value
		/// set before inserting is not sent.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public int UserID
		{
			get { return mUserID; }
			set { mUserID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Login
		{
			get { return mLogin; }
			set { mLogin = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string FirstName
		{
			get { return mFirstName; }
			set { mFirstName = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string LastName
		{
			get { return mLastName; }
			set { mLastName = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public Binary Password
		{
			get { return mPassword; }
			set { mPassword = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public Binary Salt
		{
			get { return mSalt; }
			set { mSalt = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public short IterationsNumber
		{
			get { return mIterationsNumber; }
			set { mIterationsNumber = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool IsAdmin
		{
			get { return mIsAdmin; }
			set { mIsAdmin = value; }
		}

		/// <summary>
		/// Its original value goes into the WHERE clause of updates and deletes. If the row's
		/// IsOnline differs, no row matches and SubmitChanges throws ChangeConflictException.
		/// </summary>
		[Column(UpdateCheck = UpdateCheck.Always)]
		public bool IsOnline
		{
			get { return mIsOnline; }
			set { mIsOnline = value; }
		}

		/// <summary>
		/// The database default fills this on insert and it is copied back afterwards
		/// (AutoSync.OnInsert); it stays null on an object that was never inserted.
		/// </summary>
		[Column(IsDbGenerated = true, AutoSync = AutoSync.OnInsert, UpdateCheck = UpdateCheck.Never)]
		public DateTime? DateCreated
		{
			get { return mDateCreated; }
			set { mDateCreated = value; }
		}
	}

	[Table(Name = "dbo.Projects")]
	public sealed class Project
	{
		private int mProjectID;
		private string mProjectName;
		private string mDescription;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public int ProjectID
		{
			get { return mProjectID; }
			set { mProjectID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string ProjectName
		{
			get { return mProjectName; }
			set { mProjectName = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}
	}

	[Table(Name = "dbo.Tasks")]
	public sealed class Task
	{
		private int mTaskID;
		private int mUserID;
		private int mProjectID;
		private string mTaskName;
		private string mTaskDescription;
		private DateTime? mStartTime;
		private DateTime? mStopTime;
		private int mTaskDuration;
		private string mStatus;
		private string mPriority;
		private DateTime? mDateCreated;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public int TaskID
		{
			get { return mTaskID; }
			set { mTaskID = value; }
		}

		/// <summary>
		/// These are plain IDs with no Association mapped, so a Task does not load its user or
		/// project.
		/// </summary>
		[Column(UpdateCheck = UpdateCheck.Never)]
		public int UserID
		{
			get { return mUserID; }
			set { mUserID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int ProjectID
		{
			get { return mProjectID; }
			set { mProjectID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string TaskName
		{
			get { return mTaskName; }
			set { mTaskName = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string TaskDescription
		{
			get { return mTaskDescription; }
			set { mTaskDescription = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? StartTime
		{
			get { return mStartTime; }
			set { mStartTime = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? StopTime
		{
			get { return mStopTime; }
			set { mStopTime = value; }
		}

		/// <summary>
		/// Counts minutes: the tests move StartTime back 90 minutes and read 90 here after a pause.
		/// </summary>
		[Column(UpdateCheck = UpdateCheck.Never)]
		public int TaskDuration
		{
			get { return mTaskDuration; }
			set { mTaskDuration = value; }
		}

		/// <summary>
		/// Holds one letter, the first of a TaskStatus name, such as "I" for InProgress; Priority
		/// holds the first letter of a TaskPriority name in the same way.
		/// </summary>
		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Status
		{
			get { return mStatus; }
			set { mStatus = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Priority
		{
			get { return mPriority; }
			set { mPriority = value; }
		}

		[Column(IsDbGenerated = true, AutoSync = AutoSync.OnInsert, UpdateCheck = UpdateCheck.Never)]
		public DateTime? DateCreated
		{
			get { return mDateCreated; }
			set { mDateCreated = value; }
		}
	}

	/// <summary>
	/// Each row links one user to one project.
	/// </summary>
	[Table(Name = "dbo.UserProjects")]
	public sealed class UserProject
	{
		private int mUserProjectsID;
		private int mUserID;
		private int mProjectID;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public int UserProjectsID
		{
			get { return mUserProjectsID; }
			set { mUserProjectsID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int UserID
		{
			get { return mUserID; }
			set { mUserID = value; }
		}

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int ProjectID
		{
			get { return mProjectID; }
			set { mProjectID = value; }
		}
	}

	// One row of the GetProjectAccessInfo procedure: a user, and UserProjectsID when the user is
	// assigned to the project.
	public sealed class GetProjectAccessInfoResult
	{
		private int? mUserID;
		private string mLogin;
		private string mFirstName;
		private string mLastName;
		private bool? mIsAdmin;
		private DateTime? mDateCreated;
		private int? mUserProjectsID;

		/// <summary>
		/// A bare Column maps by property name, so each property must keep the name of the
		/// procedure's result column. Every type is nullable, so the properties can take whatever
		/// NULLs the procedure returns.
		/// </summary>
		[Column]
		public int? UserID
		{
			get { return mUserID; }
			set { mUserID = value; }
		}

		[Column]
		public string Login
		{
			get { return mLogin; }
			set { mLogin = value; }
		}

		[Column]
		public string FirstName
		{
			get { return mFirstName; }
			set { mFirstName = value; }
		}

		[Column]
		public string LastName
		{
			get { return mLastName; }
			set { mLastName = value; }
		}

		[Column]
		public bool? IsAdmin
		{
			get { return mIsAdmin; }
			set { mIsAdmin = value; }
		}

		[Column]
		public DateTime? DateCreated
		{
			get { return mDateCreated; }
			set { mDateCreated = value; }
		}

		[Column]
		public int? UserProjectsID
		{
			get { return mUserProjectsID; }
			set { mUserProjectsID = value; }
		}
	}
}
