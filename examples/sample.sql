-- One small sample invoice, put in through the views (run after Absolute.FatturaElettronica/sql/schema.sql).
DELETE FROM vwFattureRighe WHERE FatturaId = 'F2026-1';
DELETE FROM vwFattureIva WHERE FatturaId = 'F2026-1';
DELETE FROM vwFattureScadenze WHERE FatturaId = 'F2026-1';
DELETE FROM vwFattureDocumentiCollegati WHERE FatturaId = 'F2026-1';
DELETE FROM vwFatture WHERE FatturaId = 'F2026-1';
INSERT INTO vwFatture (FatturaId, FatturaFormatoTrasmissioneId, FatturaCodiceDestinatario, FatturaTipoDocumentoId,
    FatturaDivisaId, FatturaData, FatturaNumero, Causale,
    FornitoreNazioneId, FornitorePartitaIva, FornitoreNazionePartitaIvaId, FornitoreAnagrafica, FornitoreRegimeFiscaleId,
    FornitoreIndirizzo, FornitoreCap, FornitoreLocalita, FornitoreProvincia,
    ClienteNazioneId, ClientePartitaIva, ClienteNazionePartitaIvaId, ClienteAnagrafica,
    ClienteIndirizzo, ClienteCap, ClienteLocalita, ClienteProvincia,
    FatturaTotaleFattura, FatturaModalitaPagamentoId, FatturaIban)
VALUES ('F2026-1', 'FPR12', 'ABC1234', 'TD01', 'EUR', '2026-12-01', '1/2026', 'Fornitura di dicembre',
    'IT', '01234567897', 'IT', 'ACME SRL', 'RF01', 'Via Roma 1', '00100', 'Roma', 'rm',
    'IT', '09876543217', 'IT', 'CLIENTE SPA', 'Corso Italia 10', '20100', 'Milano', 'mi',
    167.00, 'MP05', 'IT60X0542811101000000123456');
INSERT INTO vwFattureRighe (RigaId, FatturaId, NumeroRiga, Codice, Descrizione, Quantita, Um, PrezzoUnitario, Sconto, PrezzoImponibile, AliquotaIva, NaturaId)
VALUES ('R1', 'F2026-1', 1, 'ART1', 'Consulenza', 2, 'ORE', 50.00, NULL, 100.00, 22, NULL),
       ('R2', 'F2026-1', 2, NULL, 'Bollo', 1, NULL, 50.00, 10, 45.00, 0, 'N1');
INSERT INTO vwFattureIva (IvaId, FatturaId, NaturaId, Aliquota, ImponibileImporto, Imposta, TipoEsigibilitaIvaId, DescrizioneIva)
VALUES ('22', 'F2026-1', NULL, 22, 100.00, 22.00, 'I', 'Iva 22%'),
       ('ES15', 'F2026-1', 'N1', 0, 45.00, 0, 'I', 'Escluso art. 15');
INSERT INTO vwFattureScadenze (ScadenzaId, FatturaId, DataScadenza, ImportoScadenza)
VALUES ('S1', 'F2026-1', '2026-12-31', 83.50), ('S2', 'F2026-1', '2027-01-31', 83.50);
INSERT INTO vwFattureDocumentiCollegati (DocumentoCollegatoId, FatturaId, TipoDocumentoCollegatoId, RiferimentoNumeroLinea, IdDocumento, Data)
VALUES ('D1', 'F2026-1', 'ORD', '1-2', 'ORD-77', '2026-11-20');
