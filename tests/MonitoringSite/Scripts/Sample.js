var wrSample = 1;
