-- filestore: tables and stored procedures (MariaDB 10.11)
-- load into an empty database: mariadb filestore < web/App_Data/filestore.sql
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;
ALTER DATABASE CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;

-- users: type '' member, 'administrator', 'administrators' (top admin); size1 in MB
CREATE TABLE `user` (
  id       VARCHAR(50)  NOT NULL PRIMARY KEY,
  password VARCHAR(200) COLLATE utf8mb4_bin NOT NULL DEFAULT '',
  email    VARCHAR(100) NOT NULL DEFAULT '',
  type     VARCHAR(20)  NOT NULL DEFAULT '',
  size1    DOUBLE       NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- files: owner is a user id, a folder id, or the uploader's IP; size in MB
CREATE TABLE `file` (
  id       VARCHAR(50)  NOT NULL PRIMARY KEY,
  name     VARCHAR(255) NOT NULL DEFAULT '',
  size     DOUBLE       NOT NULL DEFAULT 0,
  type     VARCHAR(50)  NOT NULL DEFAULT '',
  password VARCHAR(200) COLLATE utf8mb4_bin NOT NULL DEFAULT '',
  dizhi    VARCHAR(255) NOT NULL DEFAULT '',
  liang    INT          NOT NULL DEFAULT 0,
  time1    DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  owner    VARCHAR(50)  NOT NULL DEFAULT '',
  KEY (owner)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- folders: owner is the user id (top level) or the parent folder's id
CREATE TABLE wenjianjia (
  id    VARCHAR(50)  NOT NULL PRIMARY KEY,
  name  VARCHAR(255) NOT NULL DEFAULT '',
  owner VARCHAR(50)  NOT NULL,
  KEY (owner)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- one counter for file and folder ids (kept apart from user ids by skipping taken values)
CREATE TABLE idseq (n BIGINT NOT NULL) ENGINE=InnoDB;
INSERT INTO idseq VALUES (10000);

CREATE TABLE item (
  number    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name      VARCHAR(100)  NOT NULL DEFAULT '',
  zuoyong   VARCHAR(50)   NOT NULL DEFAULT '',
  xiaoguo   DOUBLE        NOT NULL DEFAULT 0,
  jiage     DECIMAL(10,2) NOT NULL DEFAULT 0,
  youxiaoqi INT           NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- orders: fu_dingdan NULL while unpaid, `end` NULL until used
CREATE TABLE user_item (
  number     INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  owner      VARCHAR(50) NOT NULL DEFAULT '',
  fu_dingdan DATETIME    NULL DEFAULT NULL,
  zuoyong    VARCHAR(50) NOT NULL DEFAULT '',
  xiaoguo    DOUBLE      NOT NULL DEFAULT 0,
  youxiaoqi  INT         NOT NULL DEFAULT 0,
  `end`      DATETIME    NULL DEFAULT NULL,
  KEY (owner)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE kefu (
  number VARCHAR(50) NOT NULL,
  type   VARCHAR(50) NOT NULL,
  PRIMARY KEY (type, number)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE Network (
  id       INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name     VARCHAR(100) NOT NULL DEFAULT '',
  owner    VARCHAR(50)  NOT NULL DEFAULT '',
  password VARCHAR(200) COLLATE utf8mb4_bin NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE Network_user (
  Networkid INT NOT NULL,
  userid    VARCHAR(50) NOT NULL,
  PRIMARY KEY (Networkid, userid),
  KEY (userid)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE Network_Folder (
  folder  VARCHAR(50) NOT NULL,
  Network INT NOT NULL,
  PRIMARY KEY (folder, Network),
  KEY (Network)
) DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

DELIMITER //

-- helpers ---------------------------------------------------------------

-- the user a folder belongs to (walks up the parents); NULL if f is no folder
CREATE FUNCTION folder_user(f VARCHAR(50)) RETURNS VARCHAR(50) READS SQL DATA
BEGIN
  DECLARE cur VARCHAR(50) DEFAULT f;
  DECLARE nxt VARCHAR(50);
  DECLARE i INT DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM wenjianjia WHERE id = f) THEN RETURN NULL; END IF;
  LOOP
    SET nxt = (SELECT owner FROM wenjianjia WHERE id = cur);
    IF nxt IS NULL THEN RETURN cur; END IF;
    SET cur = nxt, i = i + 1;
    IF i > 1000 THEN RETURN NULL; END IF;
  END LOOP;
END //

-- next free id for a file or folder (never an existing user, folder or file id)
CREATE PROCEDURE next_id(OUT v VARCHAR(50))
BEGIN
  REPEAT
    UPDATE idseq SET n = LAST_INSERT_ID(n + 1);
    SET v = LAST_INSERT_ID();
  UNTIL NOT EXISTS (SELECT 1 FROM `user` WHERE id = v)
    AND NOT EXISTS (SELECT 1 FROM wenjianjia WHERE id = v)
    AND NOT EXISTS (SELECT 1 FROM `file` WHERE id = v)
  END REPEAT;
END //

-- users -----------------------------------------------------------------

CREATE PROCEDURE denglu(p_userid VARCHAR(50), p_password VARCHAR(200), p_ip VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM `user` WHERE id = p_userid AND password = p_password) THEN
    SELECT 'ok';
  ELSE
    SELECT 'no';
  END IF;
END //

CREATE PROCEDURE zhuce(p_userid VARCHAR(50), p_password VARCHAR(200), p_email VARCHAR(100), p_size DOUBLE)
BEGIN
  IF IFNULL(TRIM(p_userid), '') = '' THEN
    SELECT '帐号不能为空';
  ELSEIF EXISTS (SELECT 1 FROM `user` WHERE id = p_userid)
      OR EXISTS (SELECT 1 FROM wenjianjia WHERE id = p_userid)
      OR EXISTS (SELECT 1 FROM `file` WHERE id = p_userid) THEN
    SELECT '帐号已存在';
  ELSE
    INSERT INTO `user` (id, password, email, type, size1)
      VALUES (p_userid, IFNULL(p_password, ''), IFNULL(p_email, ''), '', IFNULL(p_size, 0));
    SELECT '注册成功';
  END IF;
END //

CREATE PROCEDURE gaimima(p_userid VARCHAR(50), p_old VARCHAR(200), p_new VARCHAR(200))
BEGIN
  IF EXISTS (SELECT 1 FROM `user` WHERE id = p_userid AND password = p_old) THEN
    UPDATE `user` SET password = IFNULL(p_new, '') WHERE id = p_userid;
    SELECT '密码修改成功';
  ELSE
    SELECT '原密码错误';
  END IF;
END //

CREATE PROCEDURE xiugai_rongliang(p_userid VARCHAR(50), p_size DOUBLE)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM `user` WHERE id = p_userid) THEN
    SELECT '帐号不存在';
  ELSEIF p_size IS NULL OR p_size < 0 THEN
    SELECT '容量不正确';
  ELSE
    UPDATE `user` SET size1 = p_size WHERE id = p_userid;
    SELECT '修改成功';
  END IF;
END //

-- used MB, total MB, percent used (0..100)
CREATE PROCEDURE rongliang(p_userid VARCHAR(50))
BEGIN
  DECLARE used DOUBLE;
  DECLARE total DOUBLE;
  SET used = (
    WITH RECURSIVE f AS (
      SELECT id FROM wenjianjia WHERE owner = p_userid
      UNION
      SELECT w.id FROM wenjianjia w JOIN f ON w.owner = f.id)
    SELECT IFNULL(SUM(size), 0) FROM `file`
    WHERE owner = p_userid OR owner IN (SELECT id FROM f));
  SET total = IFNULL((SELECT size1 FROM `user` WHERE id = p_userid), 0)
            + IFNULL((SELECT SUM(xiaoguo) FROM user_item
                      WHERE owner = p_userid AND `end` > NOW()), 0);
  SELECT ROUND(used, 2) AS used, ROUND(total, 2) AS total,
         CAST(CASE WHEN total <= 0 THEN IF(used > 0, 100, 0)
                   ELSE LEAST(100, ROUND(used * 100 / total)) END AS SIGNED) AS percent;
END //

-- items and orders ------------------------------------------------------

CREATE PROCEDURE add_item(p_name VARCHAR(100), p_zuoyong VARCHAR(50), p_xiaoguo DOUBLE,
                          p_jiage DECIMAL(10,2), p_youxiaoqi INT)
BEGIN
  INSERT INTO item (name, zuoyong, xiaoguo, jiage, youxiaoqi)
    VALUES (IFNULL(p_name, ''), IFNULL(p_zuoyong, ''), IFNULL(p_xiaoguo, 0),
            IFNULL(p_jiage, 0), IFNULL(p_youxiaoqi, 0));
  SELECT LAST_INSERT_ID() AS number;
END //

CREATE PROCEDURE use_item(p_number VARCHAR(50))
BEGIN
  UPDATE user_item SET `end` = NOW() + INTERVAL youxiaoqi DAY
   WHERE CAST(number AS CHAR) = p_number AND fu_dingdan IS NOT NULL AND `end` IS NULL;
  IF ROW_COUNT() > 0 THEN SELECT '使用成功'; ELSE SELECT '无法使用'; END IF;
END //

-- files -----------------------------------------------------------------

CREATE PROCEDURE upfile(p_name VARCHAR(255), p_size DOUBLE, p_userid VARCHAR(50),
                        p_dizhi VARCHAR(255), p_type VARCHAR(50), p_password VARCHAR(200))
BEGIN
  DECLARE v VARCHAR(50);
  CALL next_id(v);
  INSERT INTO `file` (id, name, size, type, password, dizhi, liang, time1, owner)
    VALUES (v, IFNULL(p_name, ''), IFNULL(p_size, 0), IFNULL(p_type, ''), IFNULL(p_password, ''),
            IFNULL(p_dizhi, ''), 0, NOW(), IFNULL(p_userid, ''));
  SELECT v AS id;
END //

CREATE PROCEDURE read_file(p_id VARCHAR(50), p_ip VARCHAR(50))
BEGIN
  SELECT name, size, type, password, dizhi, liang, time1, owner FROM `file` WHERE id = p_id;
  IF IFNULL(p_ip, '') <> '127.0.0.1' THEN
    UPDATE `file` SET liang = liang + 1 WHERE id = p_id;
  END IF;
END //

CREATE PROCEDURE delete_file(p_id VARCHAR(50))
BEGIN
  SELECT dizhi FROM `file` WHERE id = p_id;
  DELETE FROM `file` WHERE id = p_id;
END //

-- move a file into folder p_to, or to a user's top level when p_to is a user id
CREATE PROCEDURE yidong(p_file VARCHAR(50), p_to VARCHAR(50))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM `file` WHERE id = p_file) THEN
    SELECT '文件不存在';
  ELSEIF NOT EXISTS (SELECT 1 FROM wenjianjia WHERE id = p_to)
     AND NOT EXISTS (SELECT 1 FROM `user` WHERE id = p_to) THEN
    SELECT '目标文件夹不存在';
  ELSE
    UPDATE `file` SET owner = p_to WHERE id = p_file;
    SELECT '移动成功';
  END IF;
END //

CREATE PROCEDURE file_competence(p_userid VARCHAR(50), p_file VARCHAR(50))
BEGIN
  DECLARE o VARCHAR(50);
  SET o = (SELECT owner FROM `file` WHERE id = p_file);
  IF o IS NULL THEN
    SELECT '文件不存在';
  ELSEIF o = p_userid OR folder_user(o) = p_userid THEN
    SELECT 'ok';
  ELSE
    SELECT '没有操作权限';
  END IF;
END //

CREATE PROCEDURE chazhao_id(p_text VARCHAR(50))
BEGIN
  SELECT id, name, owner, time1 FROM `file` WHERE id = p_text;
END //

-- files not in a folder uploaded on day p_date ('yyyy-mm-dd')
CREATE PROCEDURE guanli_gonggong(p_date VARCHAR(20))
BEGIN
  SELECT COUNT(*) AS files, ROUND(IFNULL(SUM(size), 0), 2) AS size FROM `file`
   WHERE owner NOT IN (SELECT id FROM wenjianjia)
     AND DATE_FORMAT(time1, '%Y-%m-%d') = p_date;
  SELECT id, name, owner, time1 FROM `file`
   WHERE owner NOT IN (SELECT id FROM wenjianjia)
     AND DATE_FORMAT(time1, '%Y-%m-%d') = p_date
   ORDER BY time1;
END //

-- folders ---------------------------------------------------------------

-- p_parent 'zhu', '' or NULL: the user's top level
CREATE PROCEDURE xinjian_wenjianjia(p_name VARCHAR(255), p_userid VARCHAR(50), p_parent VARCHAR(50))
BEGIN
  DECLARE v VARCHAR(50);
  DECLARE o VARCHAR(50);
  IF IFNULL(p_parent, '') IN ('', 'zhu') THEN
    SET o = p_userid;
  ELSEIF folder_user(p_parent) = p_userid THEN
    SET o = p_parent;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM `user` WHERE id = p_userid) THEN
    SELECT '帐号不存在';
  ELSEIF o IS NULL THEN
    SELECT '没有操作权限';
  ELSE
    CALL next_id(v);
    INSERT INTO wenjianjia (id, name, owner) VALUES (v, IFNULL(p_name, ''), o);
    SELECT v AS id;
  END IF;
END //

-- deletes a folder, its sub-folders at any depth and the rows of their files
CREATE PROCEDURE shanchuwenjianjia(p_folder VARCHAR(50))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS del_folders;
  CREATE TEMPORARY TABLE del_folders (id VARCHAR(50) PRIMARY KEY)
    DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;
  INSERT INTO del_folders
    WITH RECURSIVE f AS (
      SELECT id FROM wenjianjia WHERE id = p_folder
      UNION
      SELECT w.id FROM wenjianjia w JOIN f ON w.owner = f.id)
    SELECT id FROM f;
  DELETE FROM `file` WHERE owner IN (SELECT id FROM del_folders);
  DELETE FROM Network_Folder WHERE folder IN (SELECT id FROM del_folders);
  DELETE FROM wenjianjia WHERE id IN (SELECT id FROM del_folders);
  DROP TEMPORARY TABLE del_folders;
END //

-- moves a folder into folder p_to ('zhu': the top level of the folder's user)
CREATE PROCEDURE movefolder(p_folder VARCHAR(50), p_to VARCHAR(50))
BEGIN
  DECLARE u VARCHAR(50);
  SET u = folder_user(p_folder);
  IF u IS NULL THEN
    SELECT '文件夹不存在';
  ELSEIF p_to = 'zhu' THEN
    UPDATE wenjianjia SET owner = u WHERE id = p_folder;
    SELECT '移动成功';
  ELSEIF NOT (folder_user(p_to) <=> u) THEN
    SELECT '没有操作权限';
  ELSEIF EXISTS (
      WITH RECURSIVE a AS (
        SELECT CAST(p_to AS CHAR(50)) AS id
        UNION
        SELECT w.owner FROM wenjianjia w JOIN a ON w.id = a.id)
      SELECT 1 FROM a WHERE id = p_folder) THEN
    SELECT '不能移到自身或其子文件夹中';
  ELSE
    UPDATE wenjianjia SET owner = p_to WHERE id = p_folder;
    SELECT '移动成功';
  END IF;
END //

-- (1) 'PARENT\' / 'zhu\' / '' ; (2) folders: id, name ; (3) files: id, name, type
CREATE PROCEDURE folderlist(p_userid VARCHAR(50), p_mulu VARCHAR(50))
BEGIN
  DECLARE o VARCHAR(50);
  DECLARE up VARCHAR(60) DEFAULT '';
  IF p_mulu = 'zhu' THEN
    SET o = p_userid;
  ELSE
    SET o = p_mulu;
    IF EXISTS (SELECT 1 FROM wenjianjia WHERE id = p_mulu) THEN
      SET up = (SELECT CASE WHEN EXISTS (SELECT 1 FROM wenjianjia p WHERE p.id = w.owner)
                            THEN CONCAT(w.owner, '\') ELSE 'zhu\' END
                  FROM wenjianjia w WHERE w.id = p_mulu);
    END IF;
  END IF;
  SELECT up;
  SELECT id, name FROM wenjianjia WHERE owner = o ORDER BY name, id;
  SELECT id, name, type FROM `file` WHERE owner = o ORDER BY name, id;
END //

CREATE PROCEDURE folderinfo(p_folder VARCHAR(50))
BEGIN
  SELECT w.name,
         (SELECT COUNT(*) FROM wenjianjia c WHERE c.owner = w.id) AS folders,
         (SELECT COUNT(*) FROM `file` f WHERE f.owner = w.id) AS files,
         (SELECT IFNULL(SUM(f.size), 0) FROM `file` f WHERE f.owner = w.id) AS size
    FROM wenjianjia w WHERE w.id = p_folder;
END //

-- 'ok' when the folder is the user's; for type 'L' also when it (or a folder above it)
-- is shared into a network the user is in
CREATE PROCEDURE folder_competence(p_userid VARCHAR(50), p_folder VARCHAR(50), p_type VARCHAR(10))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM wenjianjia WHERE id = p_folder) THEN
    SELECT '文件夹不存在';
  ELSEIF folder_user(p_folder) = p_userid THEN
    SELECT 'ok';
  ELSEIF p_type = 'L' AND EXISTS (
      WITH RECURSIVE a AS (
        SELECT CAST(p_folder AS CHAR(50)) AS id
        UNION
        SELECT w.owner FROM wenjianjia w JOIN a ON w.id = a.id)
      SELECT 1 FROM a
        JOIN Network_Folder nf ON nf.folder = a.id
        JOIN Network n ON n.id = nf.Network
        JOIN Network_user nu ON nu.Networkid = nf.Network AND nu.userid = p_userid) THEN
    SELECT 'ok';
  ELSE
    SELECT '没有操作权限';
  END IF;
END //

-- networks --------------------------------------------------------------

CREATE PROCEDURE Network_competence(p_userid VARCHAR(50), p_network VARCHAR(20))
BEGIN
  IF EXISTS (SELECT 1 FROM Network n JOIN Network_user nu ON nu.Networkid = n.id
              WHERE CAST(n.id AS CHAR) = p_network AND nu.userid = p_userid) THEN
    SELECT 'ok';
  ELSE
    SELECT '您不是该局域网的成员';
  END IF;
END //

CREATE PROCEDURE Create_Network(p_name VARCHAR(100), p_userid VARCHAR(50), p_password VARCHAR(200))
BEGIN
  DECLARE v INT;
  IF IFNULL(TRIM(p_name), '') = '' THEN
    SELECT '局域网名不能为空', '';
  ELSEIF NOT EXISTS (SELECT 1 FROM `user` WHERE id = p_userid) THEN
    SELECT '帐号不存在', '';
  ELSE
    INSERT INTO Network (name, owner, password) VALUES (p_name, p_userid, IFNULL(p_password, ''));
    SET v = LAST_INSERT_ID();
    INSERT INTO Network_user (Networkid, userid) VALUES (v, p_userid);
    SELECT 'ok', v AS id;
  END IF;
END //

CREATE PROCEDURE Enter_Network(p_network VARCHAR(20), p_userid VARCHAR(50), p_password VARCHAR(200))
BEGIN
  DECLARE v INT;
  DECLARE pw VARCHAR(200) COLLATE utf8mb4_bin;
  SET v = (SELECT id FROM Network WHERE CAST(id AS CHAR) = p_network);
  SET pw = (SELECT password FROM Network WHERE id = v);
  IF v IS NULL THEN
    SELECT '局域网不存在';
  ELSEIF NOT EXISTS (SELECT 1 FROM `user` WHERE id = p_userid) THEN
    SELECT '帐号不存在';
  ELSEIF EXISTS (SELECT 1 FROM Network_user WHERE Networkid = v AND userid = p_userid) THEN
    SELECT '您已经是该局域网的成员';
  ELSEIF pw <> '' AND NOT (pw <=> p_password) THEN
    SELECT '密码错误';
  ELSE
    INSERT INTO Network_user (Networkid, userid) VALUES (v, p_userid);
    SELECT '加入成功';
  END IF;
END //

CREATE PROCEDURE Networkinfo(p_network VARCHAR(20))
BEGIN
  SELECT id, name, owner FROM Network WHERE CAST(id AS CHAR) = p_network;
  SELECT COUNT(*) AS folders FROM Network_Folder nf JOIN wenjianjia w ON w.id = nf.folder
   WHERE CAST(nf.Network AS CHAR) = p_network;
  SELECT COUNT(*) AS members FROM Network_user WHERE CAST(Networkid AS CHAR) = p_network;
END //

DELIMITER ;
