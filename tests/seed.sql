-- Test data for the execution tests; plain SQL that PostgreSQL and MariaDB both take.
DROP TABLE IF EXISTS orders;
DROP TABLE IF EXISTS customers;
CREATE TABLE customers (id INT PRIMARY KEY, name VARCHAR(40), region VARCHAR(20));
CREATE TABLE orders (id INT PRIMARY KEY, customer_id INT, amount DECIMAL(10,2), order_date DATE);
INSERT INTO customers VALUES (1,'Alder','North'),(2,'Birch','South'),(3,'Cedar','North'),(4,'Damson','East');
INSERT INTO orders VALUES (1,1,10.50,'2024-01-05'),(2,1,20.00,'2024-02-01'),(3,2,5.25,'2024-01-20'),
 (4,3,40.00,'2024-03-03'),(5,3,2.00,'2024-03-04'),(6,4,99.99,'2024-04-01');
-- 004's OnExecuteSqlStatementConstructed reads its version-table metadata (through stubs/Oracle.DataAccess).
CREATE TABLE IF NOT EXISTS EX_MDREPORTDATA (REPORTNAME VARCHAR(60), SHORTCODE VARCHAR(60), SOURCENAME VARCHAR(60), SOURCETYPE VARCHAR(2), ISCUSTOM INT);
INSERT INTO EX_MDREPORTDATA SELECT 'Versions', 'TV_ORDERS', 'wr_version', 'F', 0 WHERE NOT EXISTS (SELECT 1 FROM EX_MDREPORTDATA WHERE SHORTCODE = 'TV_ORDERS');
