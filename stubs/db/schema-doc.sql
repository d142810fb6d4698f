-- Part of the database stand-in: the document database behind the EvolutionDbDoc setting, read by
-- the document stand-in (stubs/EvolutionDbDoc.cs). Reloading empties it.
DROP TABLE IF EXISTS tbDocument, tbDocumentProperty;

CREATE TABLE tbDocument (
  idDocument DECIMAL(18,0) NOT NULL PRIMARY KEY,
  sSubject VARCHAR(250),
  sMimeType VARCHAR(100),
  tCreatedOn DATETIME NOT NULL,
  tModifiedOn DATETIME,
  imContent LONGBLOB
);

CREATE TABLE tbDocumentProperty (
  idDocument DECIMAL(18,0) NOT NULL,
  sName VARCHAR(100) NOT NULL,
  sValue VARCHAR(4000),
  PRIMARY KEY (idDocument, sName)
);
