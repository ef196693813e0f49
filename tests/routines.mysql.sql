-- Routines for the function and procedure data objects (DataObjectTypesTests), MariaDB's form; loaded after seed.sql.
CREATE OR REPLACE PROCEDURE orders_of_customer(IN cust INT)
  SELECT id, customer_id, amount, order_date FROM orders WHERE customer_id = cust;
