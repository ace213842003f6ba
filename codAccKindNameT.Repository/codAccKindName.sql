CREATE TABLE codAccKindName
(
    accKind nvarchar(50) NOT NULL PRIMARY KEY,
    accKindName nvarchar(50) NULL,
    ackCreateDate datetime NULL,
    ackStopFlag nvarchar(50) NULL,
    ackStopDate datetime NULL
);
