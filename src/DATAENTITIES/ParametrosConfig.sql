-- The settings table that JALLENIX.DATAENTITIES.ParametrosConfig reads. The rows point at the
-- payment gateway's stand-in (stubs/Gateway) on this machine; a deployment edits them.
CREATE TABLE IF NOT EXISTS ParametrosConfig
(
    parametroKey text PRIMARY KEY,
    parametroValue text
);

INSERT INTO ParametrosConfig (parametroKey, parametroValue) VALUES
    ('UrlGate2All', 'http://127.0.0.1:5080'),
    ('authenticationApi', 'api-local'),
    ('authenticationKey', 'key-local')
ON CONFLICT (parametroKey) DO NOTHING;
