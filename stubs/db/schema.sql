-- Part of the database stand-in (MariaDB in place of the contact center's SQL Server): the tables,
-- view and procedures that the library's SQL names, in their plainest working form. Numeric ids
-- are DECIMAL, as the library's readers expect; columns they can't read as NULL are NOT NULL.
-- Loaded into the database behind the ConnectionString setting; reloading empties it.

DROP TABLE IF EXISTS CLIENTES, tbIdentidadSujetoCampanya, tbLocalizador, tbContactos, tbContactosDoc,
  CAMPANYA, tbScheduleConditions, tbDatosCampanya, FINALES, ARGUMENTARIOS, tbAgente, SesionAgente,
  tbDatosCliente, tbTZShift, tbTZCustomShift;
DROP VIEW IF EXISTS vwAgente;

CREATE TABLE CLIENTES (
  IdSujeto BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TipId DECIMAL(2,0) NOT NULL DEFAULT 0,
  IdOriginal VARCHAR(36) NOT NULL,
  Nombre VARCHAR(50) NOT NULL,
  Apellido1 VARCHAR(50) NOT NULL,
  Apellido2 VARCHAR(50), Direccion VARCHAR(150), Poblacion VARCHAR(50), CODIGO_POSTAL VARCHAR(50),
  Provincia VARCHAR(50), Pais VARCHAR(50), Telefono VARCHAR(20), Telefono2 VARCHAR(20), Fax VARCHAR(20),
  Email VARCHAR(100), Email2 VARCHAR(100), Movil VARCHAR(20), Movil2 VARCHAR(20),
  FECHA_NACIMIENTO DATETIME, FECHA_ALTA DATETIME, ID_IDIOMA INT, Observaciones VARCHAR(8000),
  LOCALIZABLE_DESDE INT, LOCALIZABLE_HASTA INT, sDNI VARCHAR(50), sNombreCompleto VARCHAR(250),
  sEmpresa VARCHAR(250), cSexo CHAR(1), nCanalPreferencial INT,
  Texto1 VARCHAR(50), Texto2 VARCHAR(50), Texto3 VARCHAR(50), Num1 BIGINT, Num2 BIGINT, Num3 BIGINT
);

CREATE TABLE tbIdentidadSujetoCampanya (
  IdSujeto DECIMAL(18,0) NOT NULL,
  IdCampanya DECIMAL(18,0) NOT NULL,
  Prioridad DECIMAL(10,0) NOT NULL DEFAULT 0,
  AtributoSkill VARCHAR(250),
  IdTimeZoneShift DECIMAL(18,0),
  Atributo_Segmento VARCHAR(100),
  PRIMARY KEY (IdSujeto, IdCampanya)
);

CREATE TABLE tbLocalizador (
  IdLocalizador BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  IdSujeto DECIMAL(18,0) NOT NULL,
  nOrden DECIMAL(10,0) NOT NULL,
  IdEstado DECIMAL(2,0) NOT NULL DEFAULT 0,
  IdTipo DECIMAL(2,0) NOT NULL DEFAULT 0,
  Localizador VARCHAR(20) NOT NULL,
  Observaciones VARCHAR(250),
  IdFinal DECIMAL(18,0) DEFAULT 0,
  nConsecutivos DECIMAL(10,0) NOT NULL DEFAULT 0,
  bPrincipal DECIMAL(1,0) NOT NULL DEFAULT 0
);

CREATE TABLE tbContactos (
  idContacto DECIMAL(18,0) NOT NULL PRIMARY KEY,
  idTransaccion DECIMAL(18,0) NOT NULL,
  idAgente DECIMAL(18,0) NOT NULL,
  nSentido INT NOT NULL,
  nCanal INT,
  sOrigen VARCHAR(250), sDestino VARCHAR(250), tFinal DATETIME
);

CREATE TABLE tbContactosDoc (
  idContacto DECIMAL(18,0) NOT NULL PRIMARY KEY,
  idDocument DECIMAL(18,0) NOT NULL,
  sSubject VARCHAR(250),
  bTreated INT NOT NULL DEFAULT 0
);

CREATE TABLE CAMPANYA (
  IdCampanya DECIMAL(18,0) NOT NULL PRIMARY KEY,
  Nombre VARCHAR(50) NOT NULL,
  Descripcion VARCHAR(250),
  TIPOCAMPANYA INT NOT NULL DEFAULT 0,
  IDSCRIPT DECIMAL(18,0) NOT NULL DEFAULT 0,
  idSchedule DECIMAL(18,0)
);

-- A condition matches a date when every filter set on it matches: 0 (-1 for WeekDay, 1-7 for the weekday
-- range) is no filter.
CREATE TABLE tbScheduleConditions (
  idScheduleCondition BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idSchedule DECIMAL(18,0) NOT NULL,
  Type DECIMAL(1,0) NOT NULL,
  DateStart DATETIME NOT NULL, DateFinish DATETIME NOT NULL,
  TimeStart DATETIME NOT NULL, TimeFinish DATETIME NOT NULL,
  Month DECIMAL(2,0) NOT NULL DEFAULT 0, MonthStart DECIMAL(2,0) NOT NULL DEFAULT 0, MonthFinish DECIMAL(2,0) NOT NULL DEFAULT 0,
  MonthDay DECIMAL(2,0) NOT NULL DEFAULT 0, MonthDayStart DECIMAL(2,0) NOT NULL DEFAULT 0, MonthDayFinish DECIMAL(2,0) NOT NULL DEFAULT 0,
  WeekDay DECIMAL(2,0) NOT NULL DEFAULT -1, WeekDayStart DECIMAL(2,0) NOT NULL DEFAULT 1, WeekDayFinish DECIMAL(2,0) NOT NULL DEFAULT 7
);

CREATE TABLE tbDatosCampanya (
  IdCampanya DECIMAL(18,0) NOT NULL,
  sNombreDato VARCHAR(100) NOT NULL,
  sValorDato VARCHAR(4000),
  PRIMARY KEY (IdCampanya, sNombreDato)
);

CREATE TABLE FINALES (
  IdCampanya DECIMAL(18,0) NOT NULL,
  IdFinal DECIMAL(18,0) NOT NULL,
  Descripcion VARCHAR(250),
  ClaseFinal DECIMAL(2,0) NOT NULL DEFAULT 0,
  Contactado DECIMAL(1,0) NOT NULL DEFAULT 0,
  PlanAgente DECIMAL(1,0) NOT NULL DEFAULT 0,
  Minutos DECIMAL(10,0) NOT NULL DEFAULT 0,
  nMaxContactos DECIMAL(10,0) NOT NULL DEFAULT 0,
  nGestionLocalizadores DECIMAL(2,0) NOT NULL DEFAULT 0,
  PRIMARY KEY (IdCampanya, IdFinal)
);

CREATE TABLE ARGUMENTARIOS (
  IDSCRIPT DECIMAL(18,0) NOT NULL PRIMARY KEY,
  Url VARCHAR(250)
);

CREATE TABLE tbAgente (
  IdAgente DECIMAL(18,0) NOT NULL PRIMARY KEY,
  Nombre VARCHAR(50), Apellido1 VARCHAR(50), Apellido2 VARCHAR(50), Dni VARCHAR(50),
  Login VARCHAR(50), idtipo DECIMAL(2,0) DEFAULT 0, LoginAcd VARCHAR(50),
  Email VARCHAR(100), Credentials VARCHAR(250)
);

CREATE VIEW vwAgente AS
  SELECT IdAgente, Nombre, Apellido1, Apellido2, Dni, Login, idtipo, LoginAcd, Email, Credentials FROM tbAgente;

CREATE TABLE SesionAgente (
  IdSesionAgente DECIMAL(18,0) NOT NULL PRIMARY KEY,
  IdAgente DECIMAL(18,0),
  IdPuestoTrabajo DECIMAL(18,0) NOT NULL
);

CREATE TABLE tbDatosCliente (
  idSujeto DECIMAL(18,0) NOT NULL,
  clave VARCHAR(40) NOT NULL,
  valor VARCHAR(250),
  PRIMARY KEY (idSujeto, clave)
);

-- Time-zone shifts, and the shifts that each zone class offers (read by the time-zone stand-in).
CREATE TABLE tbTZShift (
  idTZShift DECIMAL(18,0) NOT NULL PRIMARY KEY,
  sOlsonName VARCHAR(100) NOT NULL UNIQUE,
  nUtcOffset INT NOT NULL
);

CREATE TABLE tbTZCustomShift (
  sZoneNameClass VARCHAR(100) NOT NULL,
  idTZShift DECIMAL(18,0) NOT NULL,
  PRIMARY KEY (sZoneNameClass, idTZShift)
);

-- Procedures. This ODBC driver hands OUT values to the caller's buffer as raw bytes, so an OUT
-- text is VARBINARY holding UTF-16LE and an OUT number is VARBINARY holding SQL_NUMERIC_STRUCT
-- (precision, scale 0, sign 1, the value as 16 bytes little-endian).
DROP FUNCTION IF EXISTS fn_NumericOut;
DROP PROCEDURE IF EXISTS sp_AltaSujeto;
DROP PROCEDURE IF EXISTS sp_newSujeto;
DROP PROCEDURE IF EXISTS sp_InsertarActualizarDatosCliente;

DELIMITER //

CREATE FUNCTION fn_NumericOut(v BIGINT) RETURNS VARBINARY(19) DETERMINISTIC
  RETURN CONCAT(UNHEX('120001'), REVERSE(UNHEX(LPAD(HEX(v), 16, '0'))), UNHEX(REPEAT('00', 8)))//

-- Creates the subject and its row for the campaign; returns the generated original id and the
-- new subject id.
CREATE PROCEDURE sp_AltaSujeto(
  IN p_idCampanya DECIMAL(18,0), IN p_nOrigen DECIMAL(10,0), IN p_nLista DECIMAL(10,0),
  OUT p_idOriginal VARBINARY(72),
  IN p_sNombre VARCHAR(50), IN p_sApellido1 VARCHAR(50), IN p_sApellido2 VARCHAR(50),
  IN p_sDireccion VARCHAR(150), IN p_sPoblacion VARCHAR(50), IN p_nCodigoPostal VARCHAR(50),
  IN p_sProvincia VARCHAR(50), IN p_sPais VARCHAR(50), IN p_nIdioma DECIMAL(10,0),
  IN p_sTelefono VARCHAR(20), IN p_sFax VARCHAR(20), IN p_nLlamarDesde DECIMAL(10,0), IN p_nLlamarHasta DECIMAL(10,0),
  IN p_Email VARCHAR(100), IN p_Email2 VARCHAR(100), IN p_Movil VARCHAR(20), IN p_Movil2 VARCHAR(20),
  IN p_Segmento VARCHAR(100), IN p_sDni VARCHAR(50), IN p_nCanalPreferencial DECIMAL(10,0),
  IN p_sObservaciones VARCHAR(8000), OUT p_IdSujeto VARBINARY(19), IN p_IdTimeZoneShift DECIMAL(18,0))
BEGIN
  DECLARE v_idOriginal VARCHAR(36) DEFAULT UUID();
  INSERT INTO CLIENTES (IdOriginal, Nombre, Apellido1, Apellido2, Direccion, Poblacion, CODIGO_POSTAL,
      Provincia, Pais, ID_IDIOMA, Telefono, Fax, LOCALIZABLE_DESDE, LOCALIZABLE_HASTA, Email, Email2,
      Movil, Movil2, sDNI, nCanalPreferencial, Observaciones, FECHA_ALTA)
    VALUES (v_idOriginal, p_sNombre, p_sApellido1, p_sApellido2, p_sDireccion, p_sPoblacion, p_nCodigoPostal,
      p_sProvincia, p_sPais, p_nIdioma, p_sTelefono, p_sFax, p_nLlamarDesde, p_nLlamarHasta, p_Email, p_Email2,
      p_Movil, p_Movil2, p_sDni, p_nCanalPreferencial, p_sObservaciones, NOW());
  SET @id = LAST_INSERT_ID();
  INSERT INTO tbIdentidadSujetoCampanya (IdSujeto, IdCampanya, IdTimeZoneShift, Atributo_Segmento)
    VALUES (@id, p_idCampanya, p_IdTimeZoneShift, p_Segmento);
  SET p_idOriginal = CAST(CONVERT(v_idOriginal USING utf16le) AS BINARY);
  SET p_IdSujeto = fn_NumericOut(@id);
END//

-- Finds the campaign's subject by original id, updates it or creates it, and returns its id.
CREATE PROCEDURE sp_newSujeto(
  IN p_idCampanya DECIMAL(18,0), IN p_idOriginal VARCHAR(36),
  IN p_sNombre VARCHAR(50), IN p_sApellido1 VARCHAR(50), IN p_sApellido2 VARCHAR(50),
  IN p_sDireccion VARCHAR(150), IN p_sPoblacion VARCHAR(50), IN p_nCodigoPostal VARCHAR(50),
  IN p_sProvincia VARCHAR(50), IN p_sPais VARCHAR(50), IN p_nIdioma DECIMAL(10,0),
  IN p_sTelefono VARCHAR(20), IN p_sFax VARCHAR(20), IN p_nLlamarDesde DECIMAL(10,0), IN p_nLlamarHasta DECIMAL(10,0),
  IN p_Email VARCHAR(100), IN p_Email2 VARCHAR(100), IN p_Movil VARCHAR(20), IN p_Movil2 VARCHAR(20),
  IN p_Segmento VARCHAR(100), OUT p_IdSujeto VARBINARY(19), IN p_IdTimeZoneShift DECIMAL(18,0))
BEGIN
  SET @id = (SELECT c.IdSujeto FROM CLIENTES c
               JOIN tbIdentidadSujetoCampanya isc ON isc.IdSujeto = c.IdSujeto AND isc.IdCampanya = p_idCampanya
             WHERE c.IdOriginal = p_idOriginal LIMIT 1);
  IF @id IS NULL THEN
    INSERT INTO CLIENTES (IdOriginal, Nombre, Apellido1, FECHA_ALTA) VALUES (p_idOriginal, p_sNombre, p_sApellido1, NOW());
    SET @id = LAST_INSERT_ID();
    INSERT INTO tbIdentidadSujetoCampanya (IdSujeto, IdCampanya) VALUES (@id, p_idCampanya);
  END IF;
  UPDATE CLIENTES SET Nombre = p_sNombre, Apellido1 = p_sApellido1, Apellido2 = p_sApellido2,
      Direccion = p_sDireccion, Poblacion = p_sPoblacion, CODIGO_POSTAL = p_nCodigoPostal, Provincia = p_sProvincia,
      Pais = p_sPais, ID_IDIOMA = p_nIdioma, Telefono = p_sTelefono, Fax = p_sFax, LOCALIZABLE_DESDE = p_nLlamarDesde,
      LOCALIZABLE_HASTA = p_nLlamarHasta, Email = p_Email, Email2 = p_Email2, Movil = p_Movil, Movil2 = p_Movil2
    WHERE IdSujeto = @id;
  UPDATE tbIdentidadSujetoCampanya SET Atributo_Segmento = p_Segmento, IdTimeZoneShift = p_IdTimeZoneShift
    WHERE IdSujeto = @id AND IdCampanya = p_idCampanya;
  SET p_IdSujeto = fn_NumericOut(@id);
END//

-- Inserts or updates one additional datum of a subject.
CREATE PROCEDURE sp_InsertarActualizarDatosCliente(IN p_idSujeto DECIMAL(18,0), IN p_clave VARCHAR(40), IN p_valor VARCHAR(250))
BEGIN
  INSERT INTO tbDatosCliente (idSujeto, clave, valor) VALUES (p_idSujeto, p_clave, p_valor)
    ON DUPLICATE KEY UPDATE valor = p_valor;
END//

DELIMITER ;
