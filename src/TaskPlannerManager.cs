/*
 * Wraps the task-planner database behind user, project, task and assignment operations, each of
 * which opens its own TaskPlanner data context over the configured connection string and disposes
 * it before returning. Expected database errors are mapped to OperationResult failures with an
 * ErrorCause, and any other exception is rethrown. Updates and deletes attach a stub entity that
 * carries only the key instead of loading the row first. Creates and task state changes reload the
 * stored row through the private Get helpers so callers see values the database filled in. Login
 * records the signed-in user in the only mutable field, which Logout later reads.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using HashCalculator;

namespace TaskPlannerDatabase
{
	public sealed class TaskPlannerManager
	{
		/// <summary>
		/// Connection string read once in the constructor and used by every data context this class
		/// opens.
		/// </summary>
		private readonly string mConnection;
		/// <summary>
		/// Set only by a successful Login; Logout reads it but does not reset it, so CurrentUser
		/// keeps returning the last user who logged in.
		/// </summary>
		private UserInfo mCurrentUser;

		public TaskPlannerManager()
		{
			// The ConnectionStrings indexer returns null for a missing name, so a configuration
			// without a DBConnection entry fails here with a NullReferenceException.
			mConnection = System.Configuration.ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString;
		}

		public UserInfo CurrentUser
		{
			get { return mCurrentUser; }
		}

		public OperationResult CreateUser(string login, string password, string firstName, string lastName, bool isAdmin, out UserInfo newUser)
		{
			newUser = null;
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// The salt and iteration count are stored with the user so Login can recompute the
				// same hash later from the stored values.
				byte[] salt = HashCalculator.HashCalculator.Salt;
				short iterationsNumber = HashCalculator.HashCalculator.IterationsNumber;
				byte[] hash = HashCalculator.HashCalculator.CalculateHash(password, salt, iterationsNumber);
				User user = new User
				            {
				            	Login = login,
				            	FirstName = firstName,
				            	LastName = lastName,
				            	Password = hash,
				            	Salt = salt,
				            	IterationsNumber = iterationsNumber,
				            	IsAdmin = isAdmin,
				            	IsOnline = false,
				            };
				dataContext.Users.InsertOnSubmit(user);
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					// Only error number 2627 whose message names the UK_Users_Login constraint
					// becomes a failure result; every other SQL error propagates to the caller.
					if (exception.Number == 2627 && exception.Message.Contains("UK_Users_Login"))
					{
						return OperationResult.Failure(string.Format("Can't create a user with duplicate login: {0}", login), ErrorCause.UniquenessViolation);
					}
					throw;
				}
				finally
				{
					// zero out the hash and salt in memory to avoid stealing them by reading 
					// core dump with subsequent application exits
					HashCalculator.HashCalculator.ClearBuffer(salt);
					HashCalculator.HashCalculator.ClearBuffer(hash);
				}
				// UserID is read back from the inserted entity, and GetUser reloads it in a fresh
				// context so the result includes database-set columns such as DateCreated.
				newUser = GetUser(user.UserID);
				return OperationResult.Success();
			}
		}

		public OperationResult UpdateUser(UserInfo updatedUser)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Attaching a key-only stub lets the assignments below be tracked as changes, so
				// SubmitChanges updates just these three columns without first reading the row.
				User userToUpdate = new User { UserID = updatedUser.UserID };
				dataContext.Users.Attach(userToUpdate);

				userToUpdate.Login = updatedUser.Login;
				userToUpdate.FirstName = updatedUser.FirstName;
				userToUpdate.LastName = updatedUser.LastName;
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					if (exception.Number == 2627 && exception.Message.Contains("UK_Users_Login"))
					{
						return OperationResult.Failure(string.Format("Can't update the user login to duplicate value: {0}", updatedUser.Login), ErrorCause.UniquenessViolation);
					}
					throw;
				}
				catch (System.Data.Linq.ChangeConflictException exception)
				{
					// A ChangeConflictException whose message carries this text is reported as a
					// remote deletion; any other conflict is rethrown.
					if (exception.Message.Contains("Row not found or changed."))
					{
						return OperationResult.Failure(string.Format("The user was deleted remotely"), ErrorCause.UserWasDeleted);
					}
					throw;
				}
				return OperationResult.Success();
			}
		}

		public void ChangeUserPassword(UserInfo updatedUser, string password)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// The salt, iteration count and hash are replaced together; a new hash stored with
				// the old salt or count could no longer be matched by Login.
				User userToUpdate = new User { UserID = updatedUser.UserID };
				dataContext.Users.Attach(userToUpdate);

				byte[] salt = HashCalculator.HashCalculator.Salt;
				short iterationsNumber = HashCalculator.HashCalculator.IterationsNumber;
				byte[] hash = HashCalculator.HashCalculator.CalculateHash(password, salt, iterationsNumber);

				userToUpdate.Salt = salt;
				userToUpdate.IterationsNumber = iterationsNumber;
				userToUpdate.Password = hash;
				dataContext.SubmitChanges();

				// zero out the hash and salt in memory to avoid stealing them by reading 
				// core dump with subsequent application exits
				HashCalculator.HashCalculator.ClearBuffer(salt);
				HashCalculator.HashCalculator.ClearBuffer(hash);
			}
		}

		public OperationResult DeleteUser(UserInfo deletedUser)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// A missing user selects the default false here and so falls through to the attach
				// and delete below.
				bool isUserOnline = dataContext.Users.Where(user => user.UserID == deletedUser.UserID).Select(user => user.IsOnline).SingleOrDefault();
				if (isUserOnline)
				{
					return OperationResult.Failure(string.Format("You can't delete {0} because the user is online now", deletedUser.Login), ErrorCause.Other);
				}
				// Same stub pattern as the updates: the row is deleted by key without being loaded
				// into this context.
				User userToDelete = new User { UserID = deletedUser.UserID, IsOnline = false };
				dataContext.Users.Attach(userToDelete);
				dataContext.Users.DeleteOnSubmit(userToDelete);
				dataContext.SubmitChanges();
				return OperationResult.Success();
			}
		}

		public OperationResult CreateProject(string projectName, string projectDescription, out ProjectInfo newProject)
		{
			newProject = null;
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				Project project = new Project
				                  {
				                  	ProjectName = projectName,
				                  	Description = projectDescription,
				                  };
				dataContext.Projects.InsertOnSubmit(project);
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					// Same mapping as CreateUser, keyed to the UK_Projects_ProjectName constraint
					// instead.
					if (exception.Number == 2627 && exception.Message.Contains("UK_Projects_ProjectName"))
					{
						return OperationResult.Failure(string.Format("Can't create a project with duplicate name: {0}", projectName), ErrorCause.UniquenessViolation);
					}
					throw;
				}
				// ProjectID comes from the inserted entity; GetProject reloads the full row in a
				// separate context.
				newProject = GetProject(project.ProjectID);
				return OperationResult.Success();
			}
		}

		public OperationResult UpdateProject(ProjectInfo updatedProject)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				Project projectToUpdate = new Project { ProjectID = updatedProject.ProjectID };
				dataContext.Projects.Attach(projectToUpdate);

				projectToUpdate.ProjectName = updatedProject.ProjectName;
				projectToUpdate.Description = updatedProject.Description;
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					if (exception.Number == 2627 && exception.Message.Contains("UK_Projects_ProjectName"))
					{
						return OperationResult.Failure(string.Format("Can't update the project name to duplicate value: {0}", updatedProject.ProjectName), ErrorCause.UniquenessViolation);
					}
					throw;
				}
				catch (System.Data.Linq.ChangeConflictException exception)
				{
					if (exception.Message.Contains("Row not found or changed."))
					{
						return OperationResult.Failure(string.Format("The project was deleted remotely"), ErrorCause.ProjectWasDeleted);
					}
					throw;
				}
				return OperationResult.Success();
			}
		}

		public void DeleteProject(ProjectInfo deletedProject)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Unlike DeleteUser, there is no online check or error mapping here, so any SQL or
				// conflict error reaches the caller as an exception.
				Project projectToDelete = new Project { ProjectID = deletedProject.ProjectID };
				dataContext.Projects.Attach(projectToDelete);
				dataContext.Projects.DeleteOnSubmit(projectToDelete);
				dataContext.SubmitChanges();
			}
		}

		public OperationResult CreateTask(UserInfo taskUser, ProjectInfo taskProject, string taskName, string taskDescription, TaskPriority priority, out TaskInfo newTask)
		{
			newTask = null;
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// New tasks start with zero duration and the status symbol "N", written directly
				// rather than produced by GetTaskStatusSymbol.
				Task task = new Task
				            {
				            	UserID = taskUser.UserID,
				            	ProjectID = taskProject.ProjectID,
				            	TaskName = taskName,
				            	TaskDescription = taskDescription,
				            	TaskDuration = 0,
				            	Status = "N",
				            	Priority = GetTaskPrioritySymbol(priority),
				            };
				dataContext.Tasks.InsertOnSubmit(task);
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					// Only the FK_Tasks_Projects case of error number 547 is mapped, to a deleted
					// project; a failure naming any other constraint is rethrown.
					if (exception.Number == 547 && exception.Message.Contains("FK_Tasks_Projects"))
					{
						return OperationResult.Failure(string.Format("Project {0} was deleted remotely. Please contact your administrator", taskProject.ProjectName), ErrorCause.ProjectWasDeleted);
					}
					throw;
				}
				newTask = GetTask(task.TaskID);
				return OperationResult.Success();
			}
		}

		public OperationResult UpdateTask(TaskInfo updatedTask)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				Task taskToUpdate = new Task { TaskID = updatedTask.TaskID };
				// Every editable field is overwritten from updatedTask, so the caller must pass a
				// fully populated TaskInfo; the PauseTime value is stored in the StopTime column.
				dataContext.Tasks.Attach(taskToUpdate);
				taskToUpdate.TaskName = updatedTask.TaskName;
				taskToUpdate.TaskDescription = updatedTask.TaskDescription;
				taskToUpdate.StartTime = updatedTask.StartTime;
				taskToUpdate.StopTime = updatedTask.PauseTime;
				taskToUpdate.TaskDuration = updatedTask.TaskDuration;
				taskToUpdate.Priority = GetTaskPrioritySymbol(updatedTask.Priority);
				taskToUpdate.Status = GetTaskStatusSymbol(updatedTask.Status);
				try
				{
					dataContext.SubmitChanges();
				}
				catch (System.Data.Linq.ChangeConflictException exception)
				{
					if (exception.Message.Contains("Row not found or changed."))
					{
						return OperationResult.Failure(string.Format("The task was deleted remotely. Please contact your administrator"), ErrorCause.TaskWasDeleted);
					}
					throw;
				}
				return OperationResult.Success();
			}
		}

		public void DeleteTask(TaskInfo deletedTask)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				Task taskToDelete = new Task { TaskID = deletedTask.TaskID };
				dataContext.Tasks.Attach(taskToDelete);
				dataContext.Tasks.DeleteOnSubmit(taskToDelete);
				dataContext.SubmitChanges();
			}
		}

		public bool Login(string login, string password, bool isAdmin)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// The first query fetches only the salt and iteration count so the candidate hash
				// can be computed with the parameters this user was created with.
				var userSalt = dataContext.Users
					.Where(user => user.Login == login)
					.Select(user => new { user.IterationsNumber, user.Salt })
					.SingleOrDefault();
				// An unknown login, a wrong password and a missing admin right all return false,
				// so the caller cannot tell which check failed.
				if (userSalt == null)
				{
					return false;
				}
				byte[] hash = HashCalculator.HashCalculator.CalculateHash(password, userSalt.Salt.ToArray(), userSalt.IterationsNumber);
				// The password is checked by asking the database for a row whose login and stored
				// hash both match, rather than comparing the bytes here.
				var retrievedUser = dataContext.Users
					.Where(user => user.Login == login && user.Password == hash)
					.Select(user => new { user.UserID, user.Login, user.FirstName, user.LastName, user.DateCreated, user.IsAdmin })
					.SingleOrDefault();
				if (retrievedUser == null)
				{
					return false;
				}
				if (isAdmin && !retrievedUser.IsAdmin)
				{
					return false;
				}
				// The stub's IsOnline starts as false so that setting it to true after Attach
				// registers as a change and SubmitChanges issues the update.
				User userToUpdate = new User { UserID = retrievedUser.UserID, IsOnline = false };
				dataContext.Users.Attach(userToUpdate);
				userToUpdate.IsOnline = true;
				dataContext.SubmitChanges();
				// DateCreated is nullable in the query result, and Value throws if the stored row
				// has none.
				mCurrentUser = new UserInfo(retrievedUser.UserID, retrievedUser.Login, retrievedUser.FirstName, retrievedUser.LastName, retrievedUser.IsAdmin, retrievedUser.DateCreated.Value);
				return true;
			}
		}

		public void Logout()
		{
			// With no logged-in user there is nothing to mark offline, and the call does nothing.
			if (mCurrentUser != null)
			{
				using (TaskPlanner dataContext = new TaskPlanner(mConnection))
				{
					// Mirror of Login: the stub starts as online so that flipping it to false is
					// seen as a change.
					User userToUpdate = new User { UserID = mCurrentUser.UserID, IsOnline = true };
					dataContext.Users.Attach(userToUpdate);
					userToUpdate.IsOnline = false;
					dataContext.SubmitChanges();
				}
			}
		}

		public OperationResult AssignUserToProject(UserInfo user, ProjectInfo project)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				UserProject userProject = new UserProject
				                          {
				                          	UserID = user.UserID,
				                          	ProjectID = project.ProjectID,
				                          };
				dataContext.UserProjects.InsertOnSubmit(userProject);
				try
				{
					dataContext.SubmitChanges();
				}
				catch (SqlException exception)
				{
					// Error 547 is mapped by constraint name: FK_UserProjects_Users means the user
					// is gone and FK_UserProjects_Projects means the project is; the user check
					// runs first.
					if (exception.Number == 547 && exception.Message.Contains("FK_UserProjects_Users"))
					{
						return OperationResult.Failure(string.Format("User {0} was deleted remotely", user.Login), ErrorCause.UserWasDeleted);
					}
					if (exception.Number == 547 && exception.Message.Contains("FK_UserProjects_Projects"))
					{
						return OperationResult.Failure(string.Format("The project {0} was deleted remotely", project.ProjectName), ErrorCause.ProjectWasDeleted);
					}
					throw;
				}
				return OperationResult.Success();
			}
		}

		public void DeassignUserFromProject(UserInfo user, ProjectInfo project)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// SingleOrDefault returns null when no assignment exists, making the call a no-op,
				// and throws if more than one row matches the pair.
				UserProject assignment = dataContext.UserProjects.Where(userProject => userProject.UserID == user.UserID && userProject.ProjectID == project.ProjectID).SingleOrDefault();
				if (assignment != null)
				{
					dataContext.UserProjects.DeleteOnSubmit(assignment);

					dataContext.SubmitChanges();
				}
			}
		}

		public List<ProjectAccessInfo> GetProjectAccessInfo(ProjectInfo project)
		{
			List<ProjectAccessInfo> projectAccessInfo = new List<ProjectAccessInfo>();
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Each row from GetProjectAccessInfo becomes a ProjectAccessInfo whose flag is
				// true when that row carries a UserProjectsID value.
				foreach (var accessItem in dataContext.GetProjectAccessInfo(project.ProjectID))
				{
					// The nullable UserID, IsAdmin and DateCreated columns are unwrapped with
					// Value, so a row with any of them null throws.
					projectAccessInfo.Add(new ProjectAccessInfo(new UserInfo(accessItem.UserID.Value, accessItem.Login, accessItem.FirstName, accessItem.LastName, accessItem.IsAdmin.Value, accessItem.DateCreated.Value), accessItem.UserProjectsID.HasValue));
				}
			}
			return projectAccessInfo;
		}

		public void GetAllUsers(ICollection<UserInfo> usersCollection)
		{
			// The caller's collection is cleared and refilled in place rather than replaced, so
			// any reference the caller holds stays valid; every user is loaded, with no filter.
			usersCollection.Clear();
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				var users = dataContext.Users
					.Select(user => new { user.UserID, user.Login, user.FirstName, user.LastName, user.IsAdmin, user.DateCreated });
				foreach (var user in users)
				{
					usersCollection.Add(new UserInfo(user.UserID, user.Login, user.FirstName, user.LastName, user.IsAdmin, user.DateCreated.Value));
				}
			}
		}

		public void GetAllProjects(ICollection<ProjectInfo> projectsCollection)
		{
			projectsCollection.Clear();
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// The whole Projects table is read and each row becomes a ProjectInfo through its
				// constructor.
				var projects = dataContext.Projects.Select(project => project);
				foreach (var project in projects)
				{
					projectsCollection.Add(new ProjectInfo(project));
				}
			}
		}

		public List<TaskInfo> GetProjectTasks(ProjectInfo selectedProject)
		{
			List<TaskInfo> projectTasks = new List<TaskInfo>();
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				var tasks = dataContext.Tasks
					.Where(task => task.ProjectID == selectedProject.ProjectID);
				foreach (var task in tasks)
				{
					projectTasks.Add(new TaskInfo(task));
				}
			}
			return projectTasks;
		}

		public void GetUserProjectTasks(ICollection<TaskInfo> tasksCollection, UserInfo selectedUser, ProjectInfo selectedProject,
		                                TaskStatus? selectedStatus, TaskPriority? selectedPriority, int? selectedDuration, ComparisonOperator? selectedComparisonOperator, DateTime? selectedDateFrom, DateTime? selectedDateTo)
		{
			tasksCollection.Clear();
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Filters are composed onto one query and only the non-null arguments add a Where;
				// nothing runs against the database until the foreach below enumerates it.
				IQueryable<Task> tasks = dataContext.Tasks;
				if (selectedDateFrom != null)
				{
					// Both date bounds are inclusive; for example, a From and To of the same
					// instant match only tasks created exactly at that instant.
					tasks = tasks.Where(task => task.DateCreated >= selectedDateFrom);
				}
				if (selectedDateTo != null)
				{
					tasks = tasks.Where(task => task.DateCreated <= selectedDateTo);
				}
				// The duration filter needs both a duration and an operator; with a null operator
				// or one outside these three cases, the switch adds no condition.
				if (selectedDuration != null)
				{
					switch (selectedComparisonOperator)
					{
						case ComparisonOperator.Equal:
							tasks = tasks.Where(task => task.TaskDuration == selectedDuration);
							break;
						case ComparisonOperator.Greater:
							tasks = tasks.Where(task => task.TaskDuration > selectedDuration);
							break;
						case ComparisonOperator.Less:
							tasks = tasks.Where(task => task.TaskDuration < selectedDuration);
							break;
					}
				}
				if (selectedStatus != null)
				{
					// Status and priority are compared using their one-letter symbols, the same
					// form written by CreateTask and UpdateTask.
					tasks = tasks.Where(task => task.Status == GetTaskStatusSymbol(selectedStatus.Value));
				}
				if (selectedPriority != null)
				{
					tasks = tasks.Where(task => task.Priority == GetTaskPrioritySymbol(selectedPriority.Value));
				}
				if (selectedProject != null)
				{
					tasks = tasks.Where(task => task.ProjectID == selectedProject.ProjectID);
				}
				if (selectedUser != null)
				{
					tasks = tasks.Where(task => task.UserID == selectedUser.UserID);
				}
				foreach (var task in tasks)
				{
					tasksCollection.Add(new TaskInfo(task));
				}
			}
		}

		public OperationResult StartTask(TaskInfo startedTask)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// A result of 0 is treated as failure; any other value, including null, counts as
				// success.
				int? result = dataContext.StartTask(startedTask.TaskID);
				if (result == 0)
				{
					return OperationResult.Failure(string.Format("The task can't be started. Please contact your administrator"), ErrorCause.Other);
				}
				// The stored task is reloaded and copied into the caller's object in place, so the
				// caller sees the new start time and status without fetching it again.
				startedTask.CopyDataFrom(GetTask(startedTask.TaskID));
				return OperationResult.Success();
			}
		}

		public OperationResult PauseTask(TaskInfo pausedTask)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Same flow as StartTask with the PauseTask procedure: 0 fails, and otherwise the
				// caller's object is refreshed from the database.
				int? result = dataContext.PauseTask(pausedTask.TaskID);
				if (result == 0)
				{
					return OperationResult.Failure(string.Format("The task can't be paused. Please contact your administrator"), ErrorCause.Other);
				}
				pausedTask.CopyDataFrom(GetTask(pausedTask.TaskID));
				return OperationResult.Success();
			}
		}

		public OperationResult FinishTask(TaskInfo finishedTask)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				// Same flow as StartTask with the FinishTask procedure.
				int? result = dataContext.FinishTask(finishedTask.TaskID);
				if (result == 0)
				{
					return OperationResult.Failure(string.Format("The task can't be finished. Please contact your administrator"), ErrorCause.Other);
				}
				finishedTask.CopyDataFrom(GetTask(finishedTask.TaskID));
				return OperationResult.Success();
			}
		}

		/// <summary>
		/// The reload helpers each open a separate context, so they read committed data rather than
		/// the entities tracked by the caller's context.
		/// </summary>
		private TaskInfo GetTask(int taskID)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				var result = dataContext.Tasks
					.Where(task => task.TaskID == taskID)
					.SingleOrDefault();

				return result == null ? null : new TaskInfo(result);
			}
		}

		/// <summary>
		/// Returns null for an unknown ID; a found row whose DateCreated is null throws on Value.
		/// </summary>
		private UserInfo GetUser(int userID)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				var result = dataContext.Users
					.Where(user => user.UserID == userID)
					.Select(user => new { user.UserID, user.Login, user.FirstName, user.LastName, user.IsAdmin, user.DateCreated })
					.SingleOrDefault();

				return result == null ? null : new UserInfo(result.UserID, result.Login, result.FirstName, result.LastName, result.IsAdmin, result.DateCreated.Value);
			}
		}

		private ProjectInfo GetProject(int projectID)
		{
			using (TaskPlanner dataContext = new TaskPlanner(mConnection))
			{
				var result = dataContext.Projects
					.Where(project => project.ProjectID == projectID)
					.SingleOrDefault();

				return result == null ? null : new ProjectInfo(result);
			}
		}

		/// <summary>
		/// The stored symbol is the first letter of the enum member's name, so members must start
		/// with different letters for their symbols to stay distinct.
		/// </summary>
		private static string GetTaskPrioritySymbol(TaskPriority taskPriority)
		{
			return taskPriority.ToString().Substring(0, 1);
		}

		/// <summary>
		/// Same first-letter rule as GetTaskPrioritySymbol, applied to TaskStatus names.
		/// </summary>
		private static string GetTaskStatusSymbol(TaskStatus taskStatus)
		{
			return taskStatus.ToString().Substring(0, 1);
		}
	}
}
