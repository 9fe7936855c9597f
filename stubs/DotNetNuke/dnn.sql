-- Stand-in for DotNetNuke (DNN): the users, roles and user roles tables of DNN's database that the
-- gallery's permission queries join and the example page's cookie sign-in reads.
DROP TABLE IF EXISTS userroles, roles, users;
CREATE TABLE users (userid int PRIMARY KEY, username varchar(100) NOT NULL UNIQUE, issuperuser boolean NOT NULL DEFAULT false);
CREATE TABLE roles (roleid int PRIMARY KEY, portalid int NOT NULL, rolename varchar(100) NOT NULL);
CREATE TABLE userroles (userid int REFERENCES users, roleid int REFERENCES roles, PRIMARY KEY (userid, roleid));
