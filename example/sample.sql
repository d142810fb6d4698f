-- Sample rows for the example site (example/start.sh loads them into the database stand-in).
INSERT INTO CAMPANYA (IdCampanya, Nombre, Descripcion, TIPOCAMPANYA, IDSCRIPT) VALUES (1, 'Bienvenida', 'Llamadas de bienvenida a clientes nuevos', 1, 1);
INSERT INTO ARGUMENTARIOS (IDSCRIPT, Url) VALUES (1, 'http://127.0.0.1:8080/');
INSERT INTO FINALES (IdCampanya, IdFinal, Descripcion, ClaseFinal, Contactado, PlanAgente, Minutos, nMaxContactos, nGestionLocalizadores) VALUES
  (1, 1, 'Bienvenida completada', 1, 1, 0, 0, 3, 0),
  (1, 2, 'No desea hablar', 2, 1, 0, 0, 3, 0),
  (1, 3, 'Llamar más tarde', 3, 1, 1, 60, 5, 0);
INSERT INTO tbAgente (IdAgente, Nombre, Apellido1, Apellido2, Login, idtipo, LoginAcd, Email) VALUES
  (1, 'Laura', 'Sanz', 'Vidal', 'lsanz', 1, '1001', 'laura@example.com');
INSERT INTO SesionAgente (IdSesionAgente, IdAgente, IdPuestoTrabajo) VALUES (1, 1, 12);
INSERT INTO CLIENTES (IdSujeto, TipId, IdOriginal, Nombre, Apellido1, Poblacion, Telefono, Email) VALUES
  (1, 1, 'EX-1', 'Jorge', 'Navarro', 'Valencia', '612345678', 'jorge@example.com');
INSERT INTO tbIdentidadSujetoCampanya (IdSujeto, IdCampanya) VALUES (1, 1);
INSERT INTO tbLocalizador (IdSujeto, nOrden, Localizador, Observaciones, bPrincipal) VALUES (1, 1, '612345678', 'Móvil', 1);
INSERT INTO tbContactos (idContacto, idTransaccion, idAgente, nSentido, nCanal, sOrigen, sDestino) VALUES
  (1, 100, 1, 1, 0, '612345678', '900000000');
