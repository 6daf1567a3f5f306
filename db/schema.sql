-- The accounts that GameManager reads: column 1 nickname, 4 money, 5 inventory.
CREATE TABLE IF NOT EXISTS `users` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `nickname` VARCHAR(64) NOT NULL,
  `email` VARCHAR(128) NOT NULL,
  `password` VARCHAR(64) NOT NULL,
  `money` INT NOT NULL DEFAULT 0,
  `inventory` TEXT NOT NULL DEFAULT ''
);
