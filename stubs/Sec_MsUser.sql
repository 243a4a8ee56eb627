INSERT INTO Sec_MsUser VALUES ('alice', 'c2VjcmV0MQ==', 'Alice Smith', 1), ('bob', 'aHVudGVyMg==', 'Bob Jones', 1);
