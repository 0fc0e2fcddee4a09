/*
 * Runs one pass over TaskPlannerManager: makes an admin and a user, shows that a second CreateUser
 * with the same login fails, and signs the admin in. It then makes a project, assigns the user and
 * a task to it, and steps the task through start, pause and finish, printing its status after each
 * step. Last it lists users, project access and tasks, then signs out.
 */
using System;
using System.Collections.Generic;

using TaskPlannerDatabase;

namespace Example
{
	// Runs the jobs of TaskPlannerManager once against the database that App.config names.
	public static class Program
	{
		public static void Main()
		{
			TaskPlannerManager manager = new TaskPlannerManager();
			// The tick count makes the logins and the project name new on each run, so the
			// uniqueness checks pass when the program runs again on the same database.
			string suffix = DateTime.Now.Ticks.ToString();
			UserInfo admin;
			UserInfo user;
			UserInfo duplicate;
			manager.CreateUser("admin" + suffix, "secret", "Ada", "Admin", true, out admin);
			manager.CreateUser("user" + suffix, "password", "Uma", "User", false, out user);
			// This uses the same login as the line above, so this call is the one expected to
			// fail; its Message and Cause are printed below.
			OperationResult result = manager.CreateUser("user" + suffix, "password", "Uma", "User", false, out duplicate);
			Console.WriteLine("The same login again: {0} ({1})", result.Message, result.Cause);
			Console.WriteLine("Admin signs in: {0}", manager.Login(admin.Login, "secret", true));

			ProjectInfo project;
			manager.CreateProject("Project " + suffix, "An example", out project);
			manager.AssignUserToProject(user, project);
			TaskInfo task;
			manager.CreateTask(user, project, "Write the report", "Two pages", TaskPriority.High, out task);
			Console.WriteLine("Task created: {0}", task.Status);
			manager.StartTask(task);
			Console.WriteLine("Task started: {0}", task.Status);
			manager.PauseTask(task);
			Console.WriteLine("Task paused: {0}", task.Status);
			manager.FinishTask(task);
			Console.WriteLine("Task finished: {0}", task.Status);

			List<UserInfo> users = new List<UserInfo>();
			manager.GetAllUsers(users);
			foreach (UserInfo each in users)
			{
				Console.WriteLine("User {0}: {1} {2}, admin: {3}, since {4}", each.Login, each.FirstName, each.LastName, each.IsAdmin, each.DateCreated);
			}
			foreach (ProjectAccessInfo access in manager.GetProjectAccessInfo(project))
			{
				Console.WriteLine("{0} is assigned to {1}: {2}", access.User.Login, project.ProjectName, access.IsAssigned);
			}
			foreach (TaskInfo each in manager.GetProjectTasks(project))
			{
				Console.WriteLine("Task {0}: {1}, {2} priority, {3} minutes", each.TaskName, each.Status, each.Priority, each.TaskDuration);
			}
			manager.Logout();
		}
	}
}
