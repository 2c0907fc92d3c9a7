-- MT0302 仕入伝票入力: the tables the program reads and writes.
DROP TABLE IF EXISTS kaisya, tenpo, tanto, cyouai, siire, bumon, syohn, syohn_set,
    sitz_t, sitz_m, hacy_t, hacy_m, sirtz_seq CASCADE;

-- 会社設定
CREATE TABLE kaisya (
    kaisya_cd   integer PRIMARY KEY,
    nm          varchar(40) NOT NULL,
    lock_date   integer NOT NULL DEFAULT 0,       -- 仕入ロック日 yyyymmdd (0 = none)
    round_genka integer NOT NULL DEFAULT 0,       -- 0 切捨て 1 四捨五入 2 切上げ
    round_baika integer NOT NULL DEFAULT 0,
    hasu        integer NOT NULL DEFAULT 0,       -- 税額の端数処理
    tax_rate    numeric(5,2) NOT NULL DEFAULT 10, -- 標準税率 %
    tax_rate_k  numeric(5,2) NOT NULL DEFAULT 8   -- 軽減税率 %
);
CREATE TABLE tenpo  (kaisya integer, cd integer, nm varchar(40) NOT NULL, PRIMARY KEY (kaisya, cd));
CREATE TABLE tanto  (kaisya integer, cd integer, nm varchar(40) NOT NULL, PRIMARY KEY (kaisya, cd));
CREATE TABLE cyouai (kaisya integer, cd integer, nm varchar(40) NOT NULL, PRIMARY KEY (kaisya, cd));
-- 仕入先
CREATE TABLE siire (
    kaisya integer, cd integer, nm varchar(40) NOT NULL,
    sougaku integer NOT NULL DEFAULT 0,   -- 1 = 内税
    taxkubn integer NOT NULL DEFAULT 1,   -- 1 = 伝票で消費税計算
    taxcomp integer NOT NULL DEFAULT 0,   -- 伝票消費税の端数処理
    hakubn  integer NOT NULL DEFAULT 0,   -- 発注区分
    hahou   integer NOT NULL DEFAULT 0,   -- 発注方法
    cyouai  integer NOT NULL DEFAULT 0,   -- 帳合先
    PRIMARY KEY (kaisya, cd));
-- 部門
CREATE TABLE bumon (
    kaisya integer, cd integer, nm varchar(40) NOT NULL,
    ikubn  integer NOT NULL DEFAULT 0,    -- 1 = 委託
    sirtax integer NOT NULL DEFAULT 0,    -- 0 外税 1 内税 2 非課税
    keigen integer NOT NULL DEFAULT 0,    -- 1 = 軽減税率
    PRIMARY KEY (kaisya, cd));
-- 商品 (tenpo 0 = 全店)
CREATE TABLE syohn (
    kaisya integer, tenpo integer, cd bigint, nm varchar(40) NOT NULL,
    bumon integer NOT NULL, siire integer NOT NULL DEFAULT 0, maker integer NOT NULL DEFAULT 0,
    itak integer NOT NULL DEFAULT 0, setkub integer NOT NULL DEFAULT 0, sirtax integer NOT NULL DEFAULT 0,
    dkin numeric(12,2) NOT NULL DEFAULT 0, dkins numeric(12,2) NOT NULL DEFAULT 0,
    ukin numeric(12,2) NOT NULL DEFAULT 0, ukins numeric(12,2) NOT NULL DEFAULT 0,
    deldate integer NOT NULL DEFAULT 0,
    PRIMARY KEY (kaisya, tenpo, cd));
-- セット商品: セット(cd)をばらした商品(bara_cd)と入数
CREATE TABLE syohn_set (kaisya integer, cd bigint, bara_cd bigint NOT NULL, irisu integer NOT NULL,
    PRIMARY KEY (kaisya, cd));
-- 仕入伝票 ヘッダー
CREATE TABLE sitz_t (
    kaisya integer, s_date integer, tenpo integer, kubn integer, siire integer, ddate integer, denp integer,
    cyouai integer NOT NULL DEFAULT 0, tanto bigint NOT NULL DEFAULT 0, itak integer NOT NULL DEFAULT 0,
    memo varchar(60) NOT NULL DEFAULT '',
    tkosu numeric(14,2), tdkei numeric(14,2), tdkeis numeric(14,2), tdkein numeric(14,2),
    tukei numeric(14,2), tukeis numeric(14,2), tukein numeric(14,2),
    taxkin numeric(14,2), soryo numeric(14,2), nebiki numeric(14,2),
    skei numeric(14,2), tegata bigint, tedate integer, tesuryo numeric(14,2), zan bigint,
    PRIMARY KEY (kaisya, s_date, tenpo, kubn, siire, ddate, denp));
-- 仕入伝票 明細 (bara 1 = セット商品のばら明細)
CREATE TABLE sitz_m (
    kaisya integer, s_date integer, tenpo integer, kubn integer, siire integer, ddate integer, denp integer,
    bara integer, gyo integer, bgyo integer, mkubn integer, jan bigint, bumon integer, maker integer,
    tanto bigint, taxkubn integer, itak integer, tokubai integer, hahou integer, zkosin integer,
    kosu numeric(12,2), dkin numeric(12,2), dkins numeric(12,2), dkinn numeric(12,2),
    ukin numeric(12,2), ukins numeric(12,2), ukinn numeric(12,2),
    dkei numeric(14,2), dkeis numeric(14,2), dkein numeric(14,2),
    ukei numeric(14,2), ukeis numeric(14,2), ukein numeric(14,2),
    PRIMARY KEY (kaisya, s_date, tenpo, kubn, siire, ddate, denp, bara, gyo));
-- 発注伝票 ヘッダー / 明細
CREATE TABLE hacy_t (
    kaisya integer, s_date integer, tenpo integer, kubn integer, siire integer, denp integer,
    PRIMARY KEY (kaisya, s_date, tenpo, kubn, siire, denp));
CREATE TABLE hacy_m (
    kaisya integer, s_date integer, tenpo integer, kubn integer, siire integer, denp integer, gyo integer,
    jan bigint NOT NULL, bumon integer NOT NULL, maker integer NOT NULL DEFAULT 0, tanto bigint NOT NULL DEFAULT 0,
    hahou integer NOT NULL DEFAULT 0, itak integer NOT NULL DEFAULT 0, taxkubn integer NOT NULL DEFAULT 0,
    kosu numeric(12,2) NOT NULL, dkin numeric(12,2) NOT NULL, dkins numeric(12,2) NOT NULL,
    ukin numeric(12,2) NOT NULL, ukins numeric(12,2) NOT NULL,
    ndate integer NOT NULL,                        -- 納品予定日
    memo1 varchar(60) NOT NULL DEFAULT '',
    sidate integer NOT NULL DEFAULT 0,             -- 仕入日 / 仕入数 / 仕入伝票番号
    sikosu numeric(12,2) NOT NULL DEFAULT 0,
    sidenp integer NOT NULL DEFAULT 0,
    chk_delete integer NOT NULL DEFAULT 0,
    PRIMARY KEY (kaisya, s_date, tenpo, kubn, siire, denp, gyo),
    FOREIGN KEY (kaisya, s_date, tenpo, kubn, siire, denp) REFERENCES hacy_t);
-- 仕入伝票番号の採番
CREATE TABLE sirtz_seq (kaisya integer PRIMARY KEY, seq integer NOT NULL);
