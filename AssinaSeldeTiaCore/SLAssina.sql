CREATE TABLE IF NOT EXISTS LOGIN (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    chave TEXT NOT NULL,
    senha TEXT,
    nome TEXT
);

CREATE TABLE IF NOT EXISTS PERFIL (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    nome TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS CONFIG (
    id INTEGER NOT NULL,
    id_perfil INTEGER NOT NULL,
    path_origem TEXT,
    path_destino TEXT,
    path_copia TEXT,
    usar_proxy INTEGER,
    proxy_url TEXT,
    proxy_porta INTEGER,
    proxy_autenticacao INTEGER,
    proxy_aut_integrada_win INTEGER,
    proxy_usuario TEXT,
    proxy_senha TEXT,
    usa_ctempo INTEGER,
    ctempo_ssl INTEGER,
    ctempo_url TEXT,
    ctempo_porta INTEGER,
    ctempo_autenticado INTEGER,
    ctempo_usuario TEXT,
    ctempo_senha TEXT,
    ass_visivel INTEGER,
    ass_pagina INTEGER,
    ass_motivo TEXT,
    ass_local TEXT,
    ass_personalizada INTEGER,
    ass_posx INTEGER,
    ass_posy INTEGER,
    ass_largura INTEGER,
    ass_altura INTEGER,
    certificar_doc INTEGER,
    tipo_arquivo INTEGER,
    seleciona_certificado INTEGER,
    tipo_certificado TEXT,
    nome_certificado TEXT,
    ass_fonte1 REAL,
    ass_fonte2 REAL,
    ass_fonte3 REAL,
    ass_fonte4 REAL,
    ass_custom TEXT,
    ass_custom_fields TEXT,
    cert_ignorechainerror INTEGER,
    cert_autocolectinformation INTEGER,
    PRIMARY KEY (id, id_perfil)
);

CREATE TABLE IF NOT EXISTS LOG (
    sequencia INTEGER PRIMARY KEY AUTOINCREMENT,
    id INTEGER,
    id_perfil INTEGER,
    data DATETIME,
    certificado TEXT,
    arquivo TEXT,
    tipo TEXT,
    erro TEXT
);
