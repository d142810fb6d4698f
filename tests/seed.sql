-- The tests' own rows, loaded into the database stand-in by tests/run.sh.
INSERT INTO CAMPANYA (IdCampanya, Nombre, Descripcion, TIPOCAMPANYA, IDSCRIPT, idSchedule) VALUES
  (10, 'Ventas', 'Campaña de ventas', 1, 100, NULL),
  (20, 'Cobros', 'Campaña de cobros', 2, 100, 5);
INSERT INTO ARGUMENTARIOS (IDSCRIPT, Url) VALUES (100, 'http://127.0.0.1/scripts/ventas');
INSERT INTO FINALES (IdCampanya, IdFinal, Descripcion, ClaseFinal, Contactado, PlanAgente, Minutos, nMaxContactos, nGestionLocalizadores) VALUES
  (10, 1, 'Venta', 1, 1, 0, 0, 3, 0),
  (10, 2, 'No interesa', 2, 1, 0, 0, 3, 0),
  (10, 3, 'Rellamar', 3, 1, 1, 60, 5, 1);
INSERT INTO tbDatosCampanya (IdCampanya, sNombreDato, sValorDato) VALUES (10, 'Producto', 'Seguro hogar'), (10, 'O''Brien', 'quoted');
INSERT INTO tbAgente (IdAgente, Nombre, Apellido1, Apellido2, Dni, Login, idtipo, LoginAcd, Email, Credentials) VALUES
  (7, 'Ana', 'García', 'López', '12345678Z', 'agarcia', 2, '7001', 'ana@example.com', 'supervisor'),
  (8, 'Raúl', 'Mora', NULL, NULL, 'rmora', NULL, NULL, NULL, NULL);
INSERT INTO SesionAgente (IdSesionAgente, IdAgente, IdPuestoTrabajo) VALUES (70, 7, 33);
INSERT INTO CLIENTES (IdSujeto, TipId, IdOriginal, Nombre, Apellido1, Apellido2, Direccion, Poblacion, CODIGO_POSTAL, Provincia, Pais,
    Telefono, Email, FECHA_NACIMIENTO, ID_IDIOMA, Observaciones, LOCALIZABLE_DESDE, LOCALIZABLE_HASTA, sDNI, cSexo, sEmpresa, Num1) VALUES
  (1, 1, 'ORIG-1', 'Luis', 'Pérez', 'Martín', 'Calle Mayor 1', 'Madrid', '28001', 'Madrid', 'España',
    '600111222', 'luis@example.com', '1980-05-17', 1, 'Cliente preferente', 900, 2100, '00000001R', 'M', 'Astilleros Ría', 42),
  (2, 1, 'ORIG-2', 'Marta', 'Ruiz', NULL, NULL, 'Sevilla', NULL, NULL, NULL,
    '600333444', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'F', NULL, NULL),
  (3, 1, 'ORIG-3', 'Pedro', 'Gil', NULL, NULL, NULL, NULL, NULL, NULL,
    '600555666', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO tbIdentidadSujetoCampanya (IdSujeto, IdCampanya, Prioridad, AtributoSkill, IdTimeZoneShift, Atributo_Segmento) VALUES
  (1, 10, 5, 'vip', 2, 'A'), (2, 10, 0, NULL, NULL, 'B'), (3, 20, 0, NULL, NULL, NULL);
INSERT INTO tbLocalizador (IdSujeto, nOrden, IdEstado, IdTipo, Localizador, Observaciones, IdFinal, nConsecutivos, bPrincipal) VALUES
  (1, 2, 0, 1, '911222333', 'Trabajo', 2, 1, 0),
  (1, 1, 0, 0, '600111222', 'Móvil', 0, 0, 1),
  (2, 1, 0, 0, '955777888', 'Casa', NULL, 0, 1);
INSERT INTO tbDatosCliente (idSujeto, clave, valor) VALUES (1, 'Color', 'Azul'), (1, 'Mascota', 'Gato');
INSERT INTO tbContactos (idContacto, idTransaccion, idAgente, nSentido, nCanal, sOrigen, sDestino, tFinal) VALUES
  (5000, 500, 7, 1, 1, 'luis@example.com', 'ventas@example.com', NULL),
  (5001, 500, 7, 1, 0, '600111222', '900100100', NULL),
  (5002, 500, 7, 0, 0, '900100100', '600111222', NULL),
  (5003, 501, 7, 1, 7, 'luis.fb', 'ventas.fb', NULL);
INSERT INTO tbContactosDoc (idContacto, idDocument, sSubject, bTreated) VALUES (5000, 900, 'Consulta de precio', 0);
INSERT INTO tbTZShift (idTZShift, sOlsonName, nUtcOffset) VALUES (1, 'Europe/London', 0), (2, 'Europe/Madrid', 60), (3, 'Atlantic/Canary', 0), (4, 'America/New_York', -300);
INSERT INTO tbTZCustomShift (sZoneNameClass, idTZShift) VALUES ('ES', 2), ('ES', 3);
INSERT INTO evolutiondoc.tbDocument (idDocument, sSubject, sMimeType, tCreatedOn, tModifiedOn, imContent) VALUES
  (900, 'Consulta de precio', 'text/plain', '2026-01-02 10:00:00', NULL, 'Hola, ¿cuánto cuesta?');
INSERT INTO evolutiondoc.tbDocumentProperty (idDocument, sName, sValue) VALUES (900, 'From', 'luis@example.com'), (900, 'Priority', 'high');
-- Schedule 5 (campaign 20): on Monday to Friday 09:00-18:00 and Sunday (WeekDay 0) 09:00-14:00, except in August.
INSERT INTO tbScheduleConditions (idSchedule, Type, DateStart, DateFinish, TimeStart, TimeFinish, WeekDayStart, WeekDayFinish) VALUES
  (5, 0, '2000-01-01', '2099-12-31', '2000-01-01 09:00', '2000-01-01 18:00', 1, 5);
INSERT INTO tbScheduleConditions (idSchedule, Type, DateStart, DateFinish, TimeStart, TimeFinish, Month) VALUES
  (5, 1, '2000-01-01', '2099-12-31', '2000-01-01 00:00', '2000-01-01 23:59', 8);
INSERT INTO tbScheduleConditions (idSchedule, Type, DateStart, DateFinish, TimeStart, TimeFinish, WeekDay) VALUES
  (5, 0, '2000-01-01', '2099-12-31', '2000-01-01 09:00', '2000-01-01 14:00', 0);
