-- The tables that the controllers' SQL names, with the columns that the code names; every column is varchar.
CREATE TABLE IF NOT EXISTS users (staffcode varchar PRIMARY KEY, username varchar, password varchar, deptcode varchar,
    station varchar, issystem varchar, islock varchar);
CREATE TABLE IF NOT EXISTS staffstatus (staffcode varchar PRIMARY KEY, status varchar);
CREATE TABLE IF NOT EXISTS corps (corpcode varchar PRIMARY KEY, corpname varchar);
CREATE TABLE IF NOT EXISTS depts (deptcode varchar PRIMARY KEY, deptname varchar, corpcode varchar);
CREATE TABLE IF NOT EXISTS settletype (settletypecode varchar PRIMARY KEY, settletypename varchar);
CREATE TABLE IF NOT EXISTS code (codetype varchar);
CREATE TABLE IF NOT EXISTS paralist (codekey varchar, classtype varchar, codename varchar);
CREATE TABLE IF NOT EXISTS fdc_pm_operstate (operstatecode varchar PRIMARY KEY, operstatename varchar);
CREATE TABLE IF NOT EXISTS fdc_pm_model (modelno varchar PRIMARY KEY);
CREATE TABLE IF NOT EXISTS fdc_pm_direction (directioncode varchar PRIMARY KEY);
CREATE TABLE IF NOT EXISTS fdc_pm_project (partcode varchar PRIMARY KEY, partname varchar);
CREATE TABLE IF NOT EXISTS roles (staffcode varchar);
CREATE TABLE IF NOT EXISTS printfiles (staffcode varchar);
CREATE TABLE IF NOT EXISTS msgtypes (staffcode varchar);
CREATE TABLE IF NOT EXISTS funcs (roleid varchar);
