// The menu and the layout: the menu leads to the list screens the refused licence leaves visible, a
// section header expands and collapses its section, and the screens sit side by side.
const { test } = require('node:test');
const assert = require('node:assert');
const { adminSession, click } = require('./page');

const box = (page, id) => page.locator(id).boundingBox();

test('the menu leads to the users list and the queues list', () => adminSession(async page => {
    await click(page, '#but101');
    await click(page, '#but102');
    assert.ok(await page.isVisible('#adminsearch3'), 'users list');
    await click(page, '#but103');
    assert.ok(await page.isVisible('#adminsearch4'), 'queues list');
}));

test('a section header collapses and expands its section and keeps the content', () => adminSession(async page => {
    assert.ok(!(await page.isVisible('#but102')), 'collapsed after sign-in');
    await click(page, '#but101');
    assert.ok(await page.isVisible('#but102') && await page.isVisible('#but103'));
    await click(page, '#but103');
    await click(page, '#but101');
    assert.ok(!(await page.isVisible('#but102')) && !(await page.isVisible('#but103')));
    assert.ok(await page.isVisible('#adminsearch4'), 'the queues list stays');
    await click(page, '#but101');
    assert.ok(await page.isVisible('#but103'));
}));

test('the menu sits beside the content, and a double panel has its lists side by side', () => adminSession(async page => {
    await click(page, '#but101');
    await click(page, '#but102');
    const menu = await box(page, '#pan100'), content = await box(page, '#admincontent');
    assert.ok(menu.x + menu.width <= content.x && content.y < menu.y + menu.height);
    await click(page, '#butadminadd3');
    const [l, b, r] = [await box(page, '#pan4_11'), await box(page, '#pan5_11'), await box(page, '#pan6_11')];
    assert.ok(l.x + l.width <= b.x && b.x + b.width <= r.x, 'left list, buttons, right list');
    assert.ok(Math.abs(l.y - r.y) < 2 && b.y < l.y + l.height);
}));
