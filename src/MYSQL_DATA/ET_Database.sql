-- The tool's databases as MYSQL_DATA/SqlGeneralServices.cs and its callers use them: licences
-- (ET_Licenses), service records and life-cycle snapshots (ET_Snapshots).
-- Load as the database administrator: mariadb < src/MYSQL_DATA/ET_Database.sql
-- Loading again keeps the tables and their rows and renews the procedures.

-- MySql.Data 6.9 does not know the name utf8mb3 of MariaDB's default connection character set:
-- every login that is no administrator's talks utf8mb4
SET GLOBAL init_connect = 'SET NAMES utf8mb4';

CREATE DATABASE IF NOT EXISTS ET_Licenses;
CREATE DATABASE IF NOT EXISTS ET_Snapshots;

-- The tool's login, by its password's hash; DELETE is for the tests' own rows
CREATE USER IF NOT EXISTS 'et_client'@'%' IDENTIFIED BY PASSWORD '*265253C170EE23883C0811CCEC7B89FDEF0F5EFE';
GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON ET_Licenses.* TO 'et_client'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON ET_Snapshots.* TO 'et_client'@'%';

USE ET_Licenses;

-- One row per licence; LicenseCheckOnline copies it into Session_Setup.xml
CREATE TABLE IF NOT EXISTS Session_Setup (
    Dongle_ID VARCHAR(64) NOT NULL PRIMARY KEY,
    uniqueUserId VARCHAR(64),
    userName VARCHAR(255),
    userSurname VARCHAR(255),
    userEmail VARCHAR(255),
    enableToolTargetVersion VARCHAR(64),
    softwareReleasePackageVersion VARCHAR(64),
    lastLicenseRefresh VARCHAR(64),
    currentEnableToolVersion VARCHAR(64),
    hostCpuId VARCHAR(255),
    hostCpuSpeed VARCHAR(64),
    hostCpuCores VARCHAR(64),
    hostCpuManufacturer VARCHAR(255),
    hostCpuName VARCHAR(255),
    hostCpuVersion VARCHAR(255),
    hostOsVersion VARCHAR(255),
    hostScreenSize VARCHAR(64)
);

-- Licence requests of EtLicenseRequest, one per computer
CREATE TABLE IF NOT EXISTS License_Request (
    hostHddId VARCHAR(64) NOT NULL PRIMARY KEY,
    userName VARCHAR(255),
    userSurname VARCHAR(255),
    userEmail VARCHAR(255),
    userCompany VARCHAR(255)
);

-- Release notes; the text column is named by the resource language (Program.ResourceFileLanguage)
CREATE TABLE IF NOT EXISTS ReleaseNotesEnableTool (
    ET_Version VARCHAR(64) NOT NULL PRIMARY KEY,
    releaseDate VARCHAR(64),
    en TEXT
);

CREATE TABLE IF NOT EXISTS ReleaseNotesSoftware (
    softwareReleasePackage VARCHAR(64) NOT NULL PRIMARY KEY,
    releaseDate VARCHAR(64),
    en TEXT
);

DROP PROCEDURE IF EXISTS WriteDB;
DELIMITER //
-- Sets one column of the row with the given key, and adds that row when there is none yet
CREATE PROCEDURE WriteDB(IN _databaseName VARCHAR(64), IN _tableName VARCHAR(64), IN _columnName VARCHAR(64),
    IN _columnValue TEXT, IN _primaryKey VARCHAR(64), IN _primaryKeyValue VARCHAR(64))
    SQL SECURITY INVOKER
BEGIN
    DECLARE tableId TEXT DEFAULT CONCAT('`', REPLACE(_databaseName, '`', '``'), '`.`', REPLACE(_tableName, '`', '``'), '`');
    DECLARE columnId TEXT DEFAULT CONCAT('`', REPLACE(_columnName, '`', '``'), '`');
    DECLARE keyId TEXT DEFAULT CONCAT('`', REPLACE(_primaryKey, '`', '``'), '`');
    SET @writeDbValue = _columnValue, @writeDbKey = _primaryKeyValue;
    SET @writeDbSql = CONCAT('SELECT COUNT(*) INTO @writeDbRows FROM ', tableId, ' WHERE ', keyId, ' = ?');
    PREPARE writeDbStatement FROM @writeDbSql;
    EXECUTE writeDbStatement USING @writeDbKey;
    IF @writeDbRows = 0 THEN
        SET @writeDbSql = CONCAT('INSERT INTO ', tableId, ' (', keyId, ', ', columnId, ') VALUES (?, ?)');
        PREPARE writeDbStatement FROM @writeDbSql;
        EXECUTE writeDbStatement USING @writeDbKey, @writeDbValue;
    ELSE
        SET @writeDbSql = CONCAT('UPDATE ', tableId, ' SET ', columnId, ' = ? WHERE ', keyId, ' = ?');
        PREPARE writeDbStatement FROM @writeDbSql;
        EXECUTE writeDbStatement USING @writeDbValue, @writeDbKey;
    END IF;
    DEALLOCATE PREPARE writeDbStatement;
END //
DELIMITER ;

USE ET_Snapshots;

-- The tool calls WriteDB in the database it is connected to
DROP PROCEDURE IF EXISTS WriteDB;
CREATE PROCEDURE WriteDB(IN _databaseName VARCHAR(64), IN _tableName VARCHAR(64), IN _columnName VARCHAR(64),
    IN _columnValue TEXT, IN _primaryKey VARCHAR(64), IN _primaryKeyValue VARCHAR(64))
    SQL SECURITY INVOKER
    CALL ET_Licenses.WriteDB(_databaseName, _tableName, _columnName, _columnValue, _primaryKey, _primaryKeyValue);

-- Service records, one row per unit; Control_Command 1 or 2 is a pending one-time service job, a
-- row that another write adds has none

CREATE TABLE IF NOT EXISTS PE_Service (
    HW_ID VARCHAR(64) NOT NULL PRIMARY KEY,
    Service_History_Log TEXT,
    Control_Command VARCHAR(64) NOT NULL DEFAULT '0',
    Command_Description TEXT,
    EOL_Test_User VARCHAR(64),
    EOL_Test_DateTime VARCHAR(64),
    EOL_Test_Zeitmessung VARCHAR(64),
    EOL_Test_Log TEXT
);

CREATE TABLE IF NOT EXISTS BMS_Service (
    HW_ID VARCHAR(64) NOT NULL PRIMARY KEY,
    Service_History_Log TEXT,
    Control_Command VARCHAR(64) NOT NULL DEFAULT '0',
    Command_Description TEXT
);

CREATE TABLE IF NOT EXISTS BCM_Service (
    HW_ID VARCHAR(64) NOT NULL PRIMARY KEY,
    Service_History_Log TEXT,
    Control_Command VARCHAR(64) NOT NULL DEFAULT '0',
    Command_Description TEXT
);

-- Life-cycle data, one row per instant snapshot that UploadLifeCycleData uploads; the columns are
-- named by the snapshot's variables
CREATE TABLE IF NOT EXISTS PE_LifeCycleData (
    HW_ID VARCHAR(64),
    Upload_User VARCHAR(64),
    Upload_Date VARCHAR(64),
    Upload_Time VARCHAR(64),
    InstantSnapshot_HW_Type VARCHAR(64),
    InstantSnapshotDateTime VARCHAR(64),
    InstantSnapshotType VARCHAR(64),
    ET_Version VARCHAR(64),
    OEM_Client_Project_ID VARCHAR(64),
    PROD_M_BSW_Ver_Release VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    APP_Disp_Total_Distance VARCHAR(64),
    ERR_MEM_Trace1_a VARCHAR(64),
    ERR_MEM_Trace1_b VARCHAR(64),
    ERR_MEM_Trace1_c VARCHAR(64),
    SYS_INFO_Ah_Pos VARCHAR(64),
    SYS_INFO_Ah_Neg VARCHAR(64),
    SYS_INFO_Consumption_Ave_Total VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Eco VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Custom VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Sport VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Wheely VARCHAR(64),
    SYS_INFO_MEM_Time_PowerOn_Total VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Total VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Eco VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Custom VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Sport VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Wheely VARCHAR(64),
    SYS_INFO_MEM_Num_Rotor_Incr_Total VARCHAR(64),
    SDC_MEM_Num_EEEPROM_Write_Cylces VARCHAR(64),
    SDC_MEM_EEEPROM_Active_Page VARCHAR(64),
    SDC_MEM_DC_Voltage_Max VARCHAR(64),
    SDC_MEM_DC_Current_Max VARCHAR(64),
    SDC_MEM_AC_Current_Max VARCHAR(64),
    SDC_MEM_Time_Derating_Temp_FET VARCHAR(64),
    SDC_MEM_Num_FET_Temp_Cycles_60_100 VARCHAR(64)
);

CREATE TABLE IF NOT EXISTS BMS_LifeCycleData (
    HW_ID VARCHAR(64),
    Upload_User VARCHAR(64),
    Upload_Date VARCHAR(64),
    Upload_Time VARCHAR(64),
    InstantSnapshot_HW_Type VARCHAR(64),
    InstantSnapshotDateTime VARCHAR(64),
    InstantSnapshotType VARCHAR(64),
    ET_Version VARCHAR(64),
    OEM_Client_Project_ID VARCHAR(64),
    PROD_M_BSW_Ver_Release VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    SOC_Num_Charge_Cycles VARCHAR(64),
    SOC_SOC_Raw VARCHAR(64),
    SOC_State_Of_Health VARCHAR(64),
    SOC_FCC_mAh VARCHAR(64),
    BCF_C_Current_Calibration_Teached_Factor VARCHAR(64),
    BCF_C_Voltage_Calibration_Teached_Factor VARCHAR(64),
    ERR_MEM_Trace1_a VARCHAR(64),
    ERR_MEM_Trace1_b VARCHAR(64),
    ERR_MEM_Trace1_c VARCHAR(64),
    CM_M_Lowest_Cell_Voltage VARCHAR(64),
    CM_M_Highest_Cell_Voltage VARCHAR(64),
    CM_PackVoltage VARCHAR(64),
    CM_M_Level_Of_Inbalance_V VARCHAR(64),
    SDC_MEM_Number_Of_EEPROM_Writes VARCHAR(64),
    SDC_MEM_Temp_FET_Max_Ever VARCHAR(64),
    SDC_MEM_Temp_FET_Min_Ever VARCHAR(64),
    SDC_MEM_Time_PowerOn_Total VARCHAR(64),
    SDC_MEM_Time_State_Active VARCHAR(64),
    SDC_MEM_Time_State_Charging VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_1 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_2 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_3 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_4 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_5 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_6 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_7 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_8 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_9 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_10 VARCHAR(64),
    SDC_MEM_Curr_Level_Cntr_11 VARCHAR(64)
);

CREATE TABLE IF NOT EXISTS BCM_LifeCycleData (
    HW_ID VARCHAR(64),
    Upload_User VARCHAR(64),
    Upload_Date VARCHAR(64),
    Upload_Time VARCHAR(64),
    InstantSnapshot_HW_Type VARCHAR(64),
    InstantSnapshotDateTime VARCHAR(64),
    InstantSnapshotType VARCHAR(64),
    ET_Version VARCHAR(64),
    OEM_Client_Project_ID VARCHAR(64),
    PROD_M_BSW_Ver_Release VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    APP_Disp_Total_Distance VARCHAR(64),
    ERR_MEM_Trace1_a VARCHAR(64),
    ERR_MEM_Trace1_b VARCHAR(64),
    ERR_MEM_Trace1_c VARCHAR(64),
    SYS_INFO_Consumption_Ave_Total VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Eco VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Custom VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Sport VARCHAR(64),
    SYS_INFO_M_Meas_Consumption_Mode_Wheely VARCHAR(64),
    SYS_INFO_MEM_Time_PowerOn_Total VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Total VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Eco VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Custom VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Sport VARCHAR(64),
    SYS_INFO_MEM_Time_Driving_Mode_Wheely VARCHAR(64),
    SDC_MEM_Num_EEEPROM_Write_Cylces VARCHAR(64),
    SDC_MEM_EEEPROM_Active_Page VARCHAR(64),
    SDC_MEM_DC_Current_Max VARCHAR(64),
    SDC_MEM_DC_Voltage_Max VARCHAR(64)
);

DROP PROCEDURE IF EXISTS CreatePEInstantSnapEntry;
-- Parameters in the order of SqlGeneralServices.UploadPEInstantSnap
CREATE PROCEDURE CreatePEInstantSnapEntry(
    IN _HW_ID VARCHAR(64),
    IN _Upload_User VARCHAR(64),
    IN _Upload_Date VARCHAR(64),
    IN _Upload_Time VARCHAR(64),
    IN _InstantSnapshot_HW_Type VARCHAR(64),
    IN _InstantSnapshotDateTime VARCHAR(64),
    IN _InstantSnapshotType VARCHAR(64),
    IN _ET_Version VARCHAR(64),
    IN _OEM_Client_Project_ID VARCHAR(64),
    IN _PROD_M_BSW_Ver_Release VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    IN _APP_Disp_Total_Distance VARCHAR(64),
    IN _ERR_MEM_Trace1_a VARCHAR(64),
    IN _ERR_MEM_Trace1_b VARCHAR(64),
    IN _ERR_MEM_Trace1_c VARCHAR(64),
    IN _SYS_INFO_Ah_Pos VARCHAR(64),
    IN _SYS_INFO_Ah_Neg VARCHAR(64),
    IN _SYS_INFO_Consumption_Ave_Total VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Eco VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Custom VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Sport VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Wheely VARCHAR(64),
    IN _SYS_INFO_MEM_Time_PowerOn_Total VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Total VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Eco VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Custom VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Sport VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Wheely VARCHAR(64),
    IN _SYS_INFO_MEM_Num_Rotor_Incr_Total VARCHAR(64),
    IN _SDC_MEM_Num_EEEPROM_Write_Cylces VARCHAR(64),
    IN _SDC_MEM_EEEPROM_Active_Page VARCHAR(64),
    IN _SDC_MEM_DC_Voltage_Max VARCHAR(64),
    IN _SDC_MEM_DC_Current_Max VARCHAR(64),
    IN _SDC_MEM_AC_Current_Max VARCHAR(64),
    IN _SDC_MEM_Time_Derating_Temp_FET VARCHAR(64),
    IN _SDC_MEM_Num_FET_Temp_Cycles_60_100 VARCHAR(64))
    SQL SECURITY INVOKER
    INSERT INTO PE_LifeCycleData (HW_ID, Upload_User, Upload_Date, Upload_Time, InstantSnapshot_HW_Type,
        InstantSnapshotDateTime, InstantSnapshotType, ET_Version, OEM_Client_Project_ID,
        PROD_M_BSW_Ver_Release, BSW_C_BSW_ET_Dataset_ID1, BSW_C_BSW_ET_Dataset_ID2,
        BSW_C_BSW_ET_Dataset_ID3, BSW_C_BSW_ET_Dataset_ID4, BSW_C_BSW_ET_Dataset_User,
        BSW_C_BSW_ET_Dataset_Date, APP_Disp_Total_Distance, ERR_MEM_Trace1_a, ERR_MEM_Trace1_b,
        ERR_MEM_Trace1_c, SYS_INFO_Ah_Pos, SYS_INFO_Ah_Neg, SYS_INFO_Consumption_Ave_Total,
        SYS_INFO_M_Meas_Consumption_Mode_Eco, SYS_INFO_M_Meas_Consumption_Mode_Custom,
        SYS_INFO_M_Meas_Consumption_Mode_Sport, SYS_INFO_M_Meas_Consumption_Mode_Wheely,
        SYS_INFO_MEM_Time_PowerOn_Total, SYS_INFO_MEM_Time_Driving_Total,
        SYS_INFO_MEM_Time_Driving_Mode_Eco, SYS_INFO_MEM_Time_Driving_Mode_Custom,
        SYS_INFO_MEM_Time_Driving_Mode_Sport, SYS_INFO_MEM_Time_Driving_Mode_Wheely,
        SYS_INFO_MEM_Num_Rotor_Incr_Total, SDC_MEM_Num_EEEPROM_Write_Cylces,
        SDC_MEM_EEEPROM_Active_Page, SDC_MEM_DC_Voltage_Max, SDC_MEM_DC_Current_Max,
        SDC_MEM_AC_Current_Max, SDC_MEM_Time_Derating_Temp_FET, SDC_MEM_Num_FET_Temp_Cycles_60_100)
    VALUES (_HW_ID, _Upload_User, _Upload_Date, _Upload_Time, _InstantSnapshot_HW_Type,
        _InstantSnapshotDateTime, _InstantSnapshotType, _ET_Version, _OEM_Client_Project_ID,
        _PROD_M_BSW_Ver_Release, _BSW_C_BSW_ET_Dataset_ID1, _BSW_C_BSW_ET_Dataset_ID2,
        _BSW_C_BSW_ET_Dataset_ID3, _BSW_C_BSW_ET_Dataset_ID4, _BSW_C_BSW_ET_Dataset_User,
        _BSW_C_BSW_ET_Dataset_Date, _APP_Disp_Total_Distance, _ERR_MEM_Trace1_a, _ERR_MEM_Trace1_b,
        _ERR_MEM_Trace1_c, _SYS_INFO_Ah_Pos, _SYS_INFO_Ah_Neg, _SYS_INFO_Consumption_Ave_Total,
        _SYS_INFO_M_Meas_Consumption_Mode_Eco, _SYS_INFO_M_Meas_Consumption_Mode_Custom,
        _SYS_INFO_M_Meas_Consumption_Mode_Sport, _SYS_INFO_M_Meas_Consumption_Mode_Wheely,
        _SYS_INFO_MEM_Time_PowerOn_Total, _SYS_INFO_MEM_Time_Driving_Total,
        _SYS_INFO_MEM_Time_Driving_Mode_Eco, _SYS_INFO_MEM_Time_Driving_Mode_Custom,
        _SYS_INFO_MEM_Time_Driving_Mode_Sport, _SYS_INFO_MEM_Time_Driving_Mode_Wheely,
        _SYS_INFO_MEM_Num_Rotor_Incr_Total, _SDC_MEM_Num_EEEPROM_Write_Cylces,
        _SDC_MEM_EEEPROM_Active_Page, _SDC_MEM_DC_Voltage_Max, _SDC_MEM_DC_Current_Max,
        _SDC_MEM_AC_Current_Max, _SDC_MEM_Time_Derating_Temp_FET,
        _SDC_MEM_Num_FET_Temp_Cycles_60_100);

DROP PROCEDURE IF EXISTS CreateBMSInstantSnapEntry;
-- Parameters in the order of SqlGeneralServices.UploadBMSInstantSnap
CREATE PROCEDURE CreateBMSInstantSnapEntry(
    IN _HW_ID VARCHAR(64),
    IN _Upload_User VARCHAR(64),
    IN _Upload_Date VARCHAR(64),
    IN _Upload_Time VARCHAR(64),
    IN _InstantSnapshot_HW_Type VARCHAR(64),
    IN _InstantSnapshotDateTime VARCHAR(64),
    IN _InstantSnapshotType VARCHAR(64),
    IN _ET_Version VARCHAR(64),
    IN _OEM_Client_Project_ID VARCHAR(64),
    IN _PROD_M_BSW_Ver_Release VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    IN _SOC_Num_Charge_Cycles VARCHAR(64),
    IN _SOC_SOC_Raw VARCHAR(64),
    IN _SOC_State_Of_Health VARCHAR(64),
    IN _SOC_FCC_mAh VARCHAR(64),
    IN _BCF_C_Current_Calibration_Teached_Factor VARCHAR(64),
    IN _BCF_C_Voltage_Calibration_Teached_Factor VARCHAR(64),
    IN _ERR_MEM_Trace1_a VARCHAR(64),
    IN _ERR_MEM_Trace1_b VARCHAR(64),
    IN _ERR_MEM_Trace1_c VARCHAR(64),
    IN _CM_M_Lowest_Cell_Voltage VARCHAR(64),
    IN _CM_M_Highest_Cell_Voltage VARCHAR(64),
    IN _CM_PackVoltage VARCHAR(64),
    IN _CM_M_Level_Of_Inbalance_V VARCHAR(64),
    IN _SDC_MEM_Number_Of_EEPROM_Writes VARCHAR(64),
    IN _SDC_MEM_Temp_FET_Max_Ever VARCHAR(64),
    IN _SDC_MEM_Temp_FET_Min_Ever VARCHAR(64),
    IN _SDC_MEM_Time_PowerOn_Total VARCHAR(64),
    IN _SDC_MEM_Time_State_Active VARCHAR(64),
    IN _SDC_MEM_Time_State_Charging VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_1 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_2 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_3 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_4 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_5 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_6 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_7 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_8 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_9 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_10 VARCHAR(64),
    IN _SDC_MEM_Curr_Level_Cntr_11 VARCHAR(64))
    SQL SECURITY INVOKER
    INSERT INTO BMS_LifeCycleData (HW_ID, Upload_User, Upload_Date, Upload_Time, InstantSnapshot_HW_Type,
        InstantSnapshotDateTime, InstantSnapshotType, ET_Version, OEM_Client_Project_ID,
        PROD_M_BSW_Ver_Release, BSW_C_BSW_ET_Dataset_ID1, BSW_C_BSW_ET_Dataset_ID2,
        BSW_C_BSW_ET_Dataset_ID3, BSW_C_BSW_ET_Dataset_ID4, BSW_C_BSW_ET_Dataset_User,
        BSW_C_BSW_ET_Dataset_Date, SOC_Num_Charge_Cycles, SOC_SOC_Raw, SOC_State_Of_Health,
        SOC_FCC_mAh, BCF_C_Current_Calibration_Teached_Factor,
        BCF_C_Voltage_Calibration_Teached_Factor, ERR_MEM_Trace1_a, ERR_MEM_Trace1_b,
        ERR_MEM_Trace1_c, CM_M_Lowest_Cell_Voltage, CM_M_Highest_Cell_Voltage, CM_PackVoltage,
        CM_M_Level_Of_Inbalance_V, SDC_MEM_Number_Of_EEPROM_Writes, SDC_MEM_Temp_FET_Max_Ever,
        SDC_MEM_Temp_FET_Min_Ever, SDC_MEM_Time_PowerOn_Total, SDC_MEM_Time_State_Active,
        SDC_MEM_Time_State_Charging, SDC_MEM_Curr_Level_Cntr_1, SDC_MEM_Curr_Level_Cntr_2,
        SDC_MEM_Curr_Level_Cntr_3, SDC_MEM_Curr_Level_Cntr_4, SDC_MEM_Curr_Level_Cntr_5,
        SDC_MEM_Curr_Level_Cntr_6, SDC_MEM_Curr_Level_Cntr_7, SDC_MEM_Curr_Level_Cntr_8,
        SDC_MEM_Curr_Level_Cntr_9, SDC_MEM_Curr_Level_Cntr_10, SDC_MEM_Curr_Level_Cntr_11)
    VALUES (_HW_ID, _Upload_User, _Upload_Date, _Upload_Time, _InstantSnapshot_HW_Type,
        _InstantSnapshotDateTime, _InstantSnapshotType, _ET_Version, _OEM_Client_Project_ID,
        _PROD_M_BSW_Ver_Release, _BSW_C_BSW_ET_Dataset_ID1, _BSW_C_BSW_ET_Dataset_ID2,
        _BSW_C_BSW_ET_Dataset_ID3, _BSW_C_BSW_ET_Dataset_ID4, _BSW_C_BSW_ET_Dataset_User,
        _BSW_C_BSW_ET_Dataset_Date, _SOC_Num_Charge_Cycles, _SOC_SOC_Raw, _SOC_State_Of_Health,
        _SOC_FCC_mAh, _BCF_C_Current_Calibration_Teached_Factor,
        _BCF_C_Voltage_Calibration_Teached_Factor, _ERR_MEM_Trace1_a, _ERR_MEM_Trace1_b,
        _ERR_MEM_Trace1_c, _CM_M_Lowest_Cell_Voltage, _CM_M_Highest_Cell_Voltage, _CM_PackVoltage,
        _CM_M_Level_Of_Inbalance_V, _SDC_MEM_Number_Of_EEPROM_Writes, _SDC_MEM_Temp_FET_Max_Ever,
        _SDC_MEM_Temp_FET_Min_Ever, _SDC_MEM_Time_PowerOn_Total, _SDC_MEM_Time_State_Active,
        _SDC_MEM_Time_State_Charging, _SDC_MEM_Curr_Level_Cntr_1, _SDC_MEM_Curr_Level_Cntr_2,
        _SDC_MEM_Curr_Level_Cntr_3, _SDC_MEM_Curr_Level_Cntr_4, _SDC_MEM_Curr_Level_Cntr_5,
        _SDC_MEM_Curr_Level_Cntr_6, _SDC_MEM_Curr_Level_Cntr_7, _SDC_MEM_Curr_Level_Cntr_8,
        _SDC_MEM_Curr_Level_Cntr_9, _SDC_MEM_Curr_Level_Cntr_10, _SDC_MEM_Curr_Level_Cntr_11);

DROP PROCEDURE IF EXISTS CreateBCMInstantSnapEntry;
-- Parameters in the order of SqlGeneralServices.UploadBCMInstantSnap
CREATE PROCEDURE CreateBCMInstantSnapEntry(
    IN _HW_ID VARCHAR(64),
    IN _Upload_User VARCHAR(64),
    IN _Upload_Date VARCHAR(64),
    IN _Upload_Time VARCHAR(64),
    IN _InstantSnapshot_HW_Type VARCHAR(64),
    IN _InstantSnapshotDateTime VARCHAR(64),
    IN _InstantSnapshotType VARCHAR(64),
    IN _ET_Version VARCHAR(64),
    IN _OEM_Client_Project_ID VARCHAR(64),
    IN _PROD_M_BSW_Ver_Release VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID1 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID2 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID3 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_ID4 VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_User VARCHAR(64),
    IN _BSW_C_BSW_ET_Dataset_Date VARCHAR(64),
    IN _APP_Disp_Total_Distance VARCHAR(64),
    IN _ERR_MEM_Trace1_a VARCHAR(64),
    IN _ERR_MEM_Trace1_b VARCHAR(64),
    IN _ERR_MEM_Trace1_c VARCHAR(64),
    IN _SYS_INFO_Consumption_Ave_Total VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Eco VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Custom VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Sport VARCHAR(64),
    IN _SYS_INFO_M_Meas_Consumption_Mode_Wheely VARCHAR(64),
    IN _SYS_INFO_MEM_Time_PowerOn_Total VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Total VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Eco VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Custom VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Sport VARCHAR(64),
    IN _SYS_INFO_MEM_Time_Driving_Mode_Wheely VARCHAR(64),
    IN _SDC_MEM_Num_EEEPROM_Write_Cylces VARCHAR(64),
    IN _SDC_MEM_EEEPROM_Active_Page VARCHAR(64),
    IN _SDC_MEM_DC_Current_Max VARCHAR(64),
    IN _SDC_MEM_DC_Voltage_Max VARCHAR(64))
    SQL SECURITY INVOKER
    INSERT INTO BCM_LifeCycleData (HW_ID, Upload_User, Upload_Date, Upload_Time, InstantSnapshot_HW_Type,
        InstantSnapshotDateTime, InstantSnapshotType, ET_Version, OEM_Client_Project_ID,
        PROD_M_BSW_Ver_Release, BSW_C_BSW_ET_Dataset_ID1, BSW_C_BSW_ET_Dataset_ID2,
        BSW_C_BSW_ET_Dataset_ID3, BSW_C_BSW_ET_Dataset_ID4, BSW_C_BSW_ET_Dataset_User,
        BSW_C_BSW_ET_Dataset_Date, APP_Disp_Total_Distance, ERR_MEM_Trace1_a, ERR_MEM_Trace1_b,
        ERR_MEM_Trace1_c, SYS_INFO_Consumption_Ave_Total, SYS_INFO_M_Meas_Consumption_Mode_Eco,
        SYS_INFO_M_Meas_Consumption_Mode_Custom, SYS_INFO_M_Meas_Consumption_Mode_Sport,
        SYS_INFO_M_Meas_Consumption_Mode_Wheely, SYS_INFO_MEM_Time_PowerOn_Total,
        SYS_INFO_MEM_Time_Driving_Total, SYS_INFO_MEM_Time_Driving_Mode_Eco,
        SYS_INFO_MEM_Time_Driving_Mode_Custom, SYS_INFO_MEM_Time_Driving_Mode_Sport,
        SYS_INFO_MEM_Time_Driving_Mode_Wheely, SDC_MEM_Num_EEEPROM_Write_Cylces,
        SDC_MEM_EEEPROM_Active_Page, SDC_MEM_DC_Current_Max, SDC_MEM_DC_Voltage_Max)
    VALUES (_HW_ID, _Upload_User, _Upload_Date, _Upload_Time, _InstantSnapshot_HW_Type,
        _InstantSnapshotDateTime, _InstantSnapshotType, _ET_Version, _OEM_Client_Project_ID,
        _PROD_M_BSW_Ver_Release, _BSW_C_BSW_ET_Dataset_ID1, _BSW_C_BSW_ET_Dataset_ID2,
        _BSW_C_BSW_ET_Dataset_ID3, _BSW_C_BSW_ET_Dataset_ID4, _BSW_C_BSW_ET_Dataset_User,
        _BSW_C_BSW_ET_Dataset_Date, _APP_Disp_Total_Distance, _ERR_MEM_Trace1_a, _ERR_MEM_Trace1_b,
        _ERR_MEM_Trace1_c, _SYS_INFO_Consumption_Ave_Total, _SYS_INFO_M_Meas_Consumption_Mode_Eco,
        _SYS_INFO_M_Meas_Consumption_Mode_Custom, _SYS_INFO_M_Meas_Consumption_Mode_Sport,
        _SYS_INFO_M_Meas_Consumption_Mode_Wheely, _SYS_INFO_MEM_Time_PowerOn_Total,
        _SYS_INFO_MEM_Time_Driving_Total, _SYS_INFO_MEM_Time_Driving_Mode_Eco,
        _SYS_INFO_MEM_Time_Driving_Mode_Custom, _SYS_INFO_MEM_Time_Driving_Mode_Sport,
        _SYS_INFO_MEM_Time_Driving_Mode_Wheely, _SDC_MEM_Num_EEEPROM_Write_Cylces,
        _SDC_MEM_EEEPROM_Active_Page, _SDC_MEM_DC_Current_Max, _SDC_MEM_DC_Voltage_Max);
