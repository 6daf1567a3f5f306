// Stand-in for the game's socket.io server: it relays what the players send, keeps the vehicles and the items
// lying in the world for newcomers, and takes a vehicle's price from its buyer's money. Port: PORT, default 4567.
const http = require('http');
const { Server } = require('socket.io');

const server = http.createServer();
const io = new Server(server);
const vehicles = { Car: [], Ship: [] };
const items = [];
let nextId = 1;

io.on('connection', (socket) => {
  const id = nextId++;
  socket.data = { id, money: 0, inventory: '' };
  for (const other of io.sockets.sockets.values()) {
    if (other === socket) continue;
    socket.emit('spawn', { id: other.data.id });
    other.emit('spawn', { id });
  }
  for (const kind in vehicles) vehicles[kind].forEach((v) => socket.emit(kind + 'ServerRefresh', v));
  items.forEach((item) => socket.emit('CreateItem', item));

  socket.on('PosRefresh', (data) => {
    socket.data.money = parseInt(data.money, 10);
    socket.broadcast.emit('PlayerPosRefresh', { ...data, id });
  });
  socket.on('Shoot', (data) => socket.broadcast.emit('Shooting', data));
  for (const kind in vehicles) {
    const list = vehicles[kind];
    socket.on(kind + 'Refresh', (data) => {
      if (!list[data.id]) return;
      list[data.id] = { ...data, id: String(data.id), driver: String(id) };
      socket.broadcast.emit(kind + 'ServerRefresh', list[data.id]);
    });
    socket.on('Close' + kind, (data) => {
      if (!list[data.id]) return;
      list[data.id] = { ...list[data.id], inUse: 'false', driver: 'none' };
      io.emit(kind + 'ServerRefresh', list[data.id]);
    });
    socket.on('Add' + kind, (data) => {
      const vehicle = { ...data, id: String(list.length) };
      list.push(vehicle);
      io.emit(kind + 'ServerRefresh', vehicle);
      socket.data.money -= parseInt(data.price, 10);
      socket.emit('MoneyRefresh', { money: String(socket.data.money) });
    });
  }
  socket.on('AddItem', (data) => {
    items.push(data);
    socket.broadcast.emit('CreateItem', data);
  });
  socket.on('DestroyItem', (data) => {
    const index = parseInt(data.id, 10);
    if (index >= 0 && index < items.length) items.splice(index, 1);
    socket.broadcast.emit('DestroyItem', data);
  });
  socket.on('RefreshInventory', (data) => {
    socket.data.inventory = data.inventory;
    console.log('inventory of ' + id + ': ' + data.inventory);
  });
  socket.on('disconnect', () => io.emit('disconnected', { id }));
});

server.listen(parseInt(process.env.PORT || '4567', 10), '127.0.0.1', () => console.log('game server stand-in on port ' + server.address().port));
