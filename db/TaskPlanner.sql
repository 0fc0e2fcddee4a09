-- The TaskPlanner database in PostgreSQL, named and typed as the LINQ to SQL entities map it.
CREATE SCHEMA dbo;

CREATE TABLE dbo."Users" (
	"UserID" serial PRIMARY KEY,
	"Login" text NOT NULL CONSTRAINT "UK_Users_Login" UNIQUE,
	"FirstName" text,
	"LastName" text,
	"Password" bytea NOT NULL,
	"Salt" bytea NOT NULL,
	"IterationsNumber" smallint NOT NULL,
	"IsAdmin" boolean NOT NULL,
	"IsOnline" boolean NOT NULL,
	"DateCreated" timestamp NOT NULL DEFAULT LOCALTIMESTAMP
);

CREATE TABLE dbo."Projects" (
	"ProjectID" serial PRIMARY KEY,
	"ProjectName" text NOT NULL CONSTRAINT "UK_Projects_ProjectName" UNIQUE,
	"Description" text
);

CREATE TABLE dbo."Tasks" (
	"TaskID" serial PRIMARY KEY,
	"UserID" int NOT NULL CONSTRAINT "FK_Tasks_Users" REFERENCES dbo."Users" ON DELETE CASCADE,
	"ProjectID" int NOT NULL CONSTRAINT "FK_Tasks_Projects" REFERENCES dbo."Projects" ON DELETE CASCADE,
	"TaskName" text NOT NULL,
	"TaskDescription" text,
	"StartTime" timestamp,
	"StopTime" timestamp,
	"TaskDuration" int NOT NULL,
	"Status" text NOT NULL,
	"Priority" text NOT NULL,
	"DateCreated" timestamp NOT NULL DEFAULT LOCALTIMESTAMP
);

CREATE TABLE dbo."UserProjects" (
	"UserProjectsID" serial PRIMARY KEY,
	"UserID" int NOT NULL CONSTRAINT "FK_UserProjects_Users" REFERENCES dbo."Users" ON DELETE CASCADE,
	"ProjectID" int NOT NULL CONSTRAINT "FK_UserProjects_Projects" REFERENCES dbo."Projects" ON DELETE CASCADE,
	CONSTRAINT "UK_UserProjects" UNIQUE ("UserID", "ProjectID")
);

-- Every user, with UserProjectsID of the user's assignment to the project, or null.
CREATE FUNCTION dbo."GetProjectAccessInfo"("projectID" int)
RETURNS TABLE ("UserID" int, "Login" text, "FirstName" text, "LastName" text, "IsAdmin" boolean, "DateCreated" timestamp, "UserProjectsID" int)
AS $$
	SELECT u."UserID", u."Login", u."FirstName", u."LastName", u."IsAdmin", u."DateCreated", a."UserProjectsID"
	FROM dbo."Users" u LEFT JOIN dbo."UserProjects" a ON a."UserID" = u."UserID" AND a."ProjectID" = $1
	ORDER BY u."UserID"
$$ LANGUAGE sql;

-- The task procedures return 1 when the task's status allowed the step, else 0 and change nothing.
-- TaskDuration counts the whole minutes the task ran.
CREATE FUNCTION dbo."StartTask"("taskID" int) RETURNS int
AS $$
	WITH changed AS (UPDATE dbo."Tasks" SET "Status" = 'I', "StartTime" = LOCALTIMESTAMP
		WHERE "TaskID" = $1 AND "Status" IN ('N', 'P') RETURNING 1)
	SELECT count(*)::int FROM changed
$$ LANGUAGE sql;

CREATE FUNCTION dbo."PauseTask"("taskID" int) RETURNS int
AS $$
	WITH changed AS (UPDATE dbo."Tasks" SET "Status" = 'P', "StopTime" = LOCALTIMESTAMP,
		"TaskDuration" = "TaskDuration" + floor(extract(epoch FROM LOCALTIMESTAMP - "StartTime") / 60)::int
		WHERE "TaskID" = $1 AND "Status" = 'I' RETURNING 1)
	SELECT count(*)::int FROM changed
$$ LANGUAGE sql;

CREATE FUNCTION dbo."FinishTask"("taskID" int) RETURNS int
AS $$
	WITH changed AS (UPDATE dbo."Tasks" SET "Status" = 'F', "StopTime" = LOCALTIMESTAMP,
		"TaskDuration" = "TaskDuration" + CASE WHEN "Status" = 'I' THEN floor(extract(epoch FROM LOCALTIMESTAMP - "StartTime") / 60)::int ELSE 0 END
		WHERE "TaskID" = $1 AND "Status" IN ('I', 'P') RETURNING 1)
	SELECT count(*)::int FROM changed
$$ LANGUAGE sql;
