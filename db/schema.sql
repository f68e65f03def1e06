-- The tables and the procedure that the site's pages read and write (MariaDB, utf8mb4).
-- Safe to load again: nothing that exists is dropped, but the procedure is replaced.

CREATE TABLE IF NOT EXISTS w_user (
  user_type INT NOT NULL,
  user_id VARCHAR(50) NOT NULL,
  open_id VARCHAR(100) NOT NULL,
  KEY ix_w_user_open_id (open_id)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS w_user_query (
  user_tel VARCHAR(20),
  open_id VARCHAR(100) NOT NULL,
  KEY ix_w_user_query_open_id (open_id)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS w_wechat_token (
  appid VARCHAR(64) NOT NULL,
  access_token VARCHAR(512) NOT NULL,
  expires_in BIGINT NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS ORYERP_CUST_STU (
  Ftablename VARCHAR(50) NOT NULL PRIMARY KEY,
  FCARDNO VARCHAR(50),
  MC VARCHAR(50),
  fsex VARCHAR(10),
  fcity VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS PRP_SYS_PARA (
  SOFTUSEDW VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS PRP_STUFF_INFO (
  AUTOID VARCHAR(50) NOT NULL PRIMARY KEY,
  STUFF_NAME VARCHAR(50),
  FTYPE VARCHAR(20)
) DEFAULT CHARSET=utf8mb4;

-- One row a fee item of a receipt; V119SCBZ numbers the receipts of one payment serial.
CREATE TABLE IF NOT EXISTS FM_SCHOOL_eBILL (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  SERIALNO VARCHAR(50) NOT NULL,
  V119SCBZ INT NOT NULL,
  `P_V119发票号码` VARCHAR(50),
  `P_V119缴费日期` DATETIME,
  `P_V119姓名` VARCHAR(50),
  `P_V119学期年级` VARCHAR(50),
  `P_V119专业标准` VARCHAR(100),
  `P_V119缴费学期` VARCHAR(50),
  `P_V119收费方式` VARCHAR(50),
  `P_V119收款人` VARCHAR(50),
  `P_V120制单人` VARCHAR(50),
  `P_V120身份证号` VARCHAR(20),
  `P_V120应收费项目` VARCHAR(100),
  `P_V120金额` DECIMAL(18,2),
  KEY ix_FM_SCHOOL_eBILL_SERIALNO (SERIALNO)
) DEFAULT CHARSET=utf8mb4;

-- The rows of one payment serial, receipt by receipt; p_table names the receipt layout (5 or 6).
CREATE OR REPLACE PROCEDURE SP_FM_SCHOOL_SKFREEEDIT_eBILL(IN p_serialno VARCHAR(50), IN p_table INT)
  SELECT * FROM FM_SCHOOL_eBILL WHERE SERIALNO = p_serialno ORDER BY V119SCBZ, ID;
