CREATE SCHEMA gam;
CREATE TABLE gam.SysPar (SysParId varchar(30) PRIMARY KEY, SysParVal varchar(254));
CREATE TABLE gam.Users (UserName varchar(100) PRIMARY KEY, UserPassword varchar(100) NOT NULL);
INSERT INTO gam.Users (UserName, UserPassword) VALUES ('admin', 'admin123');
