CREATE TABLE Sec_MsUser (LoginID nvarchar(50), Password nvarchar(200), FullName nvarchar(100), Active bit);
