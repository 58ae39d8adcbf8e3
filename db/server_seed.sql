-- Rows the server code reads to reach a company's database: the database server that new
-- companies are placed on (tbl_v8_database, read by registration, SqlSugarTools and the login
-- queries through DBServerID). DbInfo and its siblings are plain text in the form that
-- DBConnectionStrings.GetConnectionStringByMySQL splits: server※port※user※password※database.
INSERT IGNORE INTO tbl_v8_database (Id, ServerName, IsDelete, IsCustomized, IsWelrelixOil,
  DbInfo, DbInfoOutside, LogDbInfo, LogDbInfoOutside, ReadDbInfo, ReadDbInfoOutside, ReadLogDbInfo, ReadLogDbInfoOutside)
VALUES (1, 'local', 0, 0, 0,
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business');
