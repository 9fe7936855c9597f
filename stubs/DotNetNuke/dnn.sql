-- Stand-in for DotNetNuke (DNN): the tables of DNN's database that the gallery's permission queries join (users,
-- roles, userroles) and that the example page reads (the module on each tab; the cookie sign-in's user and roles).
DROP TABLE IF EXISTS userroles, roles, users, tabmodules;
CREATE TABLE users (userid int PRIMARY KEY, username varchar(100) NOT NULL UNIQUE, issuperuser boolean NOT NULL DEFAULT false);
CREATE TABLE roles (roleid int PRIMARY KEY, portalid int NOT NULL, rolename varchar(100) NOT NULL);
CREATE TABLE userroles (userid int REFERENCES users, roleid int REFERENCES roles, PRIMARY KEY (userid, roleid));
CREATE TABLE tabmodules (tabid int PRIMARY KEY, moduleid int NOT NULL, portalid int NOT NULL);
