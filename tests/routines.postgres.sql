-- Routines for the function and procedure data objects (DataObjectTypesTests), PostgreSQL's form; loaded after seed.sql.
CREATE OR REPLACE FUNCTION orders_over(min_amount NUMERIC)
  RETURNS TABLE (id INT, customer_id INT, amount DECIMAL(10,2), order_date DATE)
  LANGUAGE sql STABLE AS $$ SELECT o.id, o.customer_id, o.amount, o.order_date FROM orders o WHERE o.amount > min_amount $$;
