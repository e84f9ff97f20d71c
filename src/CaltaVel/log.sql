CREATE TABLE Log (Source TEXT, Message TEXT);
