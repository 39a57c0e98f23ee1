CREATE TABLE IF NOT EXISTS users (
    UserId INTEGER PRIMARY KEY AUTOINCREMENT,
    CompanyId INTEGER NOT NULL,
    Name TEXT NOT NULL,
    Cpf TEXT NOT NULL,
    Admnistrator INTEGER NOT NULL,
    Active INTEGER NOT NULL,
    DatetimeCreated TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS sessions (
    SessionId INTEGER PRIMARY KEY AUTOINCREMENT,
    CompanyId INTEGER NOT NULL,
    ApiId TEXT NOT NULL UNIQUE,
    Ddd TEXT NOT NULL,
    Number TEXT NOT NULL,
    QtdMessagePreviowsMonth INTEGER NOT NULL,
    QtdMessageCurrentMonth INTEGER NOT NULL,
    DatetimeCreated TEXT NOT NULL,
    SessionStatus TEXT NOT NULL
);

-- The first administrator, so that the first login is possible.
INSERT OR IGNORE INTO users (UserId, CompanyId, Name, Cpf, Admnistrator, Active, DatetimeCreated)
VALUES (1, 1, 'Administrador', '11144477735', 1, 1, datetime('now', 'localtime'));
