/*
 * Checks TaskPlannerManager's jobs end to end. Each test makes its own users, projects and tasks
 * through helpers that assert success, acts on them, then reads them back with GetAllUsers,
 * GetAllProjects, GetProjectTasks, GetProjectAccessInfo or GetUserProjectTasks. Each expected
 * failure is checked by its Cause. Names are fresh GUIDs, so tests clash neither with each other
 * nor with rows left by earlier runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xunit;

namespace TaskPlannerDatabase.Tests
{
	// The jobs run through TaskPlannerManager against the database that stubs/start sets up, each
	// test with names of its own.
	public sealed class TaskPlannerManagerTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own manager and its own
		/// signed-in user.
		/// </summary>
		private readonly TaskPlannerManager mManager = new TaskPlannerManager();

		[Fact]
		public void CreateUserRefusesDuplicateLogin()
		{
			UserInfo user = NewUser(false);
			Assert.Contains(AllUsers(), each => each.UserID == user.UserID && each.FirstName == "First");
			// The repeated login alone must make the call fail, whatever the other values are.
			Assert.Equal(ErrorCause.UniquenessViolation, mManager.CreateUser(user.Login, "other", "", "", false, out user).Cause);
		}

		[Fact]
		public void UpdateUserRefusesDuplicateLoginAndDeletedUser()
		{
			UserInfo user = NewUser(false);
			user.FirstName = "Changed";
			Assert.True(mManager.UpdateUser(user).IsSuccess);
			Assert.Contains(AllUsers(), each => each.UserID == user.UserID && each.FirstName == "Changed");
			// This is a second user's login, so this update collides with an existing row.
			user.Login = NewUser(false).Login;
			Assert.Equal(ErrorCause.UniquenessViolation, mManager.UpdateUser(user).Cause);
			mManager.DeleteUser(user);
			// The login is made unique again, so the failure below can only come from the deleted
			// row and not from the duplicate.
			user.Login = NewName();
			Assert.Equal(ErrorCause.UserWasDeleted, mManager.UpdateUser(user).Cause);
		}

		[Fact]
		public void ChangedPasswordSignsInAndOldDoesNot()
		{
			UserInfo user = NewUser(false);
			mManager.ChangeUserPassword(user, "new");
			// NewUser gave the password "password"; after the change it no longer signs in.
			Assert.False(mManager.Login(user.Login, "password", false));
			Assert.True(mManager.Login(user.Login, "new", false));
		}

		[Fact]
		public void DeleteUserRefusesOnlineUser()
		{
			UserInfo user = NewUser(false);
			mManager.Login(user.Login, "password", false);
			// The Login above leaves the user signed in, and deleting is refused with Other until
			// Logout.
			Assert.Equal(ErrorCause.Other, mManager.DeleteUser(user).Cause);
			mManager.Logout();
			Assert.True(mManager.DeleteUser(user).IsSuccess);
			Assert.DoesNotContain(AllUsers(), each => each.UserID == user.UserID);
		}

		[Fact]
		public void LoginChecksPasswordAndAdmin()
		{
			UserInfo user = NewUser(false);
			UserInfo admin = NewUser(true);
			// A wrong password, an unknown login, and a right password with admin required for a
			// non-admin all fail, and CurrentUser stays null.
			Assert.False(mManager.Login(user.Login, "wrong", false));
			Assert.False(mManager.Login(NewName(), "password", false));
			Assert.False(mManager.Login(user.Login, "password", true));
			Assert.Null(mManager.CurrentUser);
			Assert.True(mManager.Login(admin.Login, "password", true));
			Assert.Equal(admin.UserID, mManager.CurrentUser.UserID);
			mManager.Logout();
			// signing in again needs the user offline, as Logout left it
			Assert.True(mManager.Login(admin.Login, "password", true));
		}

		[Fact]
		public void CreateProjectRefusesDuplicateName()
		{
			ProjectInfo project = NewProject();
			Assert.Contains(AllProjects(), each => each.ProjectID == project.ProjectID && each.Description == "Description");
			Assert.Equal(ErrorCause.UniquenessViolation, mManager.CreateProject(project.ProjectName, "", out project).Cause);
		}

		[Fact]
		public void UpdateProjectRefusesDuplicateNameAndDeletedProject()
		{
			ProjectInfo project = NewProject();
			project.Description = "Changed";
			Assert.True(mManager.UpdateProject(project).IsSuccess);
			Assert.Contains(AllProjects(), each => each.ProjectID == project.ProjectID && each.Description == "Changed");
			project.ProjectName = NewProject().ProjectName;
			Assert.Equal(ErrorCause.UniquenessViolation, mManager.UpdateProject(project).Cause);
			// As with users, a fresh name before the delete leaves the missing row as the only
			// cause of the failure.
			project.ProjectName = NewName();
			mManager.DeleteProject(project);
			Assert.Equal(ErrorCause.ProjectWasDeleted, mManager.UpdateProject(project).Cause);
		}

		[Fact]
		public void DeleteProjectRemovesItWithItsTasks()
		{
			ProjectInfo project = NewProject();
			NewTask(NewUser(false), project, TaskPriority.Low);
			mManager.DeleteProject(project);
			Assert.DoesNotContain(AllProjects(), each => each.ProjectID == project.ProjectID);
			// GetProjectTasks still accepts the deleted project and gives an empty list, so the
			// task went with the project.
			Assert.Empty(mManager.GetProjectTasks(project));
		}

		[Fact]
		public void CreateTaskRefusesDeletedProject()
		{
			UserInfo user = NewUser(false);
			ProjectInfo project = NewProject();
			TaskInfo task = NewTask(user, project, TaskPriority.Medium);
			TaskInfo stored = mManager.GetProjectTasks(project).Single();
			// Comparing two object arrays checks three values in one assertion; a new task starts
			// as NotStarted.
			Assert.Equal(new object[] { task.TaskID, TaskStatus.NotStarted, TaskPriority.Medium }, new object[] { stored.TaskID, stored.Status, stored.Priority });
			mManager.DeleteProject(project);
			Assert.Equal(ErrorCause.ProjectWasDeleted, mManager.CreateTask(user, project, "", "", TaskPriority.Low, out task).Cause);
		}

		[Fact]
		public void UpdateTaskRefusesDeletedTask()
		{
			ProjectInfo project = NewProject();
			TaskInfo task = NewTask(NewUser(false), project, TaskPriority.Low);
			task.TaskName = "Renamed";
			task.Priority = TaskPriority.High;
			// UpdateTask accepts a status set directly, without going through StartTask or
			// PauseTask.
			task.Status = TaskStatus.Paused;
			Assert.True(mManager.UpdateTask(task).IsSuccess);
			TaskInfo stored = mManager.GetProjectTasks(project).Single();
			Assert.Equal(new object[] { "Renamed", TaskPriority.High, TaskStatus.Paused }, new object[] { stored.TaskName, stored.Priority, stored.Status });
			mManager.DeleteTask(task);
			Assert.Empty(mManager.GetProjectTasks(project));
			Assert.Equal(ErrorCause.TaskWasDeleted, mManager.UpdateTask(task).Cause);
		}

		[Fact]
		public void AccessInfoTellsAssignedUsersAndAssignRefusesDeletedUserOrProject()
		{
			UserInfo user = NewUser(false);
			UserInfo other = NewUser(false);
			ProjectInfo project = NewProject();
			Assert.True(mManager.AssignUserToProject(user, project).IsSuccess);
			List<ProjectAccessInfo> access = mManager.GetProjectAccessInfo(project);
			Assert.True(access.Single(each => each.User.UserID == user.UserID).IsAssigned);
			Assert.False(access.Single(each => each.User.UserID == other.UserID).IsAssigned);
			mManager.DeassignUserFromProject(user, project);
			Assert.DoesNotContain(mManager.GetProjectAccessInfo(project), each => each.IsAssigned);
			mManager.DeleteUser(other);
			Assert.Equal(ErrorCause.UserWasDeleted, mManager.AssignUserToProject(other, project).Cause);
			mManager.DeleteProject(project);
			Assert.Equal(ErrorCause.ProjectWasDeleted, mManager.AssignUserToProject(user, project).Cause);
		}

		[Fact]
		public void GetUserProjectTasksCombinesFilters()
		{
			UserInfo user = NewUser(false);
			ProjectInfo project = NewProject();
			TaskInfo low = NewTask(user, project, TaskPriority.Low);
			TaskInfo high = NewTask(user, project, TaskPriority.High);
			// This is another user's task in the same project, which no filter on user should
			// return.
			NewTask(NewUser(false), project, TaskPriority.High);
			// Only high gets a duration; low keeps its starting one, which the Less case below
			// shows to be under 10.
			high.TaskDuration = 30;
			mManager.UpdateTask(high);
			Assert.Equal(new[] { low.TaskID, high.TaskID }, Filter(user, project, null, null, null, null, null));
			Assert.Equal(new[] { high.TaskID }, Filter(user, project, TaskPriority.High, TaskStatus.NotStarted, 30, ComparisonOperator.Equal, null));
			// With no project, both of the user's tasks are searched, and only high's 30 minutes
			// is greater than 10.
			Assert.Equal(new[] { high.TaskID }, Filter(user, null, null, null, 10, ComparisonOperator.Greater, null));
			// Less than 10 with a start date of yesterday leaves only low.
			Assert.Equal(new[] { low.TaskID }, Filter(user, null, null, null, 10, ComparisonOperator.Less, DateTime.Now.AddDays(-1)));
			Assert.Empty(Filter(user, project, null, TaskStatus.InProgress, null, null, null));
			// A start date of tomorrow leaves no task made today.
			Assert.Empty(Filter(user, project, null, null, null, null, DateTime.Now.AddDays(1)));
		}

		[Fact]
		public void TaskStepsFollowStatusAndCountMinutes()
		{
			TaskInfo task = NewTask(NewUser(false), NewProject(), TaskPriority.Low);
			// A task not yet started can be neither paused nor finished.
			Assert.Equal(ErrorCause.Other, mManager.PauseTask(task).Cause);
			Assert.Equal(ErrorCause.Other, mManager.FinishTask(task).Cause);
			Assert.True(mManager.StartTask(task).IsSuccess);
			Assert.Equal(TaskStatus.InProgress, task.Status);
			Assert.Equal(ErrorCause.Other, mManager.StartTask(task).Cause);
			// Moving the saved start back 90 minutes makes the pause count 90 minutes into
			// TaskDuration.
			task.StartTime = task.StartTime.Value.AddMinutes(-90);
			mManager.UpdateTask(task);
			Assert.True(mManager.PauseTask(task).IsSuccess);
			Assert.Equal(new object[] { TaskStatus.Paused, 90 }, new object[] { task.Status, task.TaskDuration });
			Assert.True(mManager.FinishTask(task).IsSuccess);
			// Finishing a paused task adds no time, so the duration stays 90.
			Assert.Equal(new object[] { TaskStatus.Finished, 90 }, new object[] { task.Status, task.TaskDuration });
			Assert.Equal(ErrorCause.Other, mManager.StartTask(task).Cause);
		}

		private static string NewName()
		{
			return Guid.NewGuid().ToString("N");
		}

		private UserInfo NewUser(bool isAdmin)
		{
			UserInfo user;
			Assert.True(mManager.CreateUser(NewName(), "password", "First", "Last", isAdmin, out user).IsSuccess);
			return user;
		}

		private ProjectInfo NewProject()
		{
			ProjectInfo project;
			Assert.True(mManager.CreateProject(NewName(), "Description", out project).IsSuccess);
			return project;
		}

		private TaskInfo NewTask(UserInfo user, ProjectInfo project, TaskPriority priority)
		{
			TaskInfo task;
			Assert.True(mManager.CreateTask(user, project, "Task", "", priority, out task).IsSuccess);
			return task;
		}

		private List<UserInfo> AllUsers()
		{
			List<UserInfo> users = new List<UserInfo>();
			mManager.GetAllUsers(users);
			return users;
		}

		private List<ProjectInfo> AllProjects()
		{
			List<ProjectInfo> projects = new List<ProjectInfo>();
			mManager.GetAllProjects(projects);
			return projects;
		}

		/// <summary>
		/// Takes priority before status but passes them to GetUserProjectTasks in the other order.
		/// The end date is always tomorrow, and the IDs are sorted so the checks do not depend on
		/// the manager's order.
		/// </summary>
		private IEnumerable<int> Filter(UserInfo user, ProjectInfo project, TaskPriority? priority, TaskStatus? status, int? duration, ComparisonOperator? comparison, DateTime? from)
		{
			List<TaskInfo> tasks = new List<TaskInfo>();
			mManager.GetUserProjectTasks(tasks, user, project, status, priority, duration, comparison, from, DateTime.Now.AddDays(1));
			return tasks.Select(each => each.TaskID).OrderBy(id => id).ToList();
		}
	}
}
